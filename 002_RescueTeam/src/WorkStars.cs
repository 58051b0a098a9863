/*
 * Runs a star particle burst for an instance taken from PrefabsCache. Show turns emission on,
 * emission is turned off 0.5 s later, and 10 s after that the instance is freed back to the cache.
 */
using UnityEngine;
using Belmera.Utils.Singleton;
using Belmera.Utils.Cache;

public class WorkStars : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _particleSystem;

    public void Show()
    {
        _particleSystem.enableEmission = true;
        StartCoroutine(StopEmit());
    }

    private System.Collections.IEnumerator StopEmit()
    {
        yield return new WaitForSeconds(0.5f);
        _particleSystem.enableEmission = false;
        StartCoroutine(ReleaseEmit());
    }

    private System.Collections.IEnumerator ReleaseEmit()
    {
        yield return new WaitForSeconds(10f);
        SceneSingleton<PrefabsCache>.Instance?.FreeCachedInstance(GetComponent<CachablePrefab>());
    }
}
