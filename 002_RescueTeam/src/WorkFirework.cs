using UnityEngine;
using Belmera.Utils.Singleton;
using Belmera.Utils.Cache;

public class WorkFirework : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _particleSystem;

    /// <summary>
    /// Emission runs for 0.2 s, then the instance is returned to the cache 10 s later, which leaves
    /// time for the particles already out to fade.
    /// </summary>
    public void Show()
    {
        StartCoroutine(StopEmit());
    }

    private System.Collections.IEnumerator StopEmit()
    {
        yield return new WaitForSeconds(0.2f);
        _particleSystem.enableEmission = false;
        StartCoroutine(ReleaseEmit());
    }

    private System.Collections.IEnumerator ReleaseEmit()
    {
        yield return new WaitForSeconds(10f);
        SceneSingleton<PrefabsCache>.Instance?.FreeCachedInstance(GetComponent<CachablePrefab>());
    }
}
