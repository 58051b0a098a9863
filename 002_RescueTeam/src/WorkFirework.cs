using UnityEngine;
using Belmera.Utils.Singleton;
using Belmera.Utils.Cache;

public class WorkFirework : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _particleSystem;

    /// <summary>
    /// Emission is switched on here, so a reused instance emits again. It runs for 0.2 s, then
    /// the instance is returned to the cache 10 s later, which leaves time for the particles
    /// already out to fade.
    /// </summary>
    public void Show()
    {
        _particleSystem.enableEmission = true;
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
