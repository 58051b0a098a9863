/*
 * Wraps the animator of a repair icon instance. Init caches its Animator and CachablePrefab, and
 * UpdateIcon passes the Available and Blocked flags to the animator as booleans. When the object
 * is destroyed, the instance is handed back to PrefabsCache.
 */
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

/// <summary>
/// Вспывающая иконка на уровне, для руин. Обозначает возможность их починить.
/// </summary>
public class RepairIconUI : MonoBehaviour
{
    private Animator _animator;
    private CachablePrefab _cachablePrefab;

    public CachablePrefab CachablePrefab
    {
        get { return _cachablePrefab; }
    }

    private void OnDestroy()
    {
        // If Init never ran, there is no cache entry to free.
        if (_cachablePrefab == null)
            return;
        _animator = null;
        var prefabsCache = SceneSingleton<PrefabsCache>.Instance;
        if (prefabsCache == null)
            return;
        prefabsCache.FreeCachedInstance(_cachablePrefab);
    }

    public void Init()
    {
        _animator = GetComponent<Animator>();
        _cachablePrefab = GetComponent<CachablePrefab>();
    }

    public void UpdateIcon(bool available, bool blocked)
    {
        // Calls made before Init are ignored.
        if (_animator == null)
            return;

        _animator.SetBool("Available", available);
        _animator.SetBool("Blocked", blocked);
    }
}
