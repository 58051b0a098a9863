/*
 * Keeps pools of inactive prefab instances for one scene, grouped by PrefabId.
 * GetCachedInstanceForPrefab hands out a free instance, creating one at once if none is free, and
 * then asks for a spare to be queued; FreeCachedInstance deactivates an instance and marks it free
 * again. A coroutine started in Init handles queued requests: at the end of a frame it re-sorts
 * the queue if needed, builds the last entry, and waits a second before building the next, which
 * spreads instantiation over time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Utils.Cache
{
  public class PrefabsCache : SceneSingleton<PrefabsCache>
  {
    /// <summary>
    /// Set whenever an entry is queued, so the coroutine sorts only after changes.
    /// </summary>
    bool _resortQueue;
    List<QueuedObject> _cacheQueue;

    /// <summary>
    /// Maps PrefabId to every instance made or adopted for it, whether free or in use.
    /// </summary>
    Dictionary<int, List<CachedObject>> _cachedInstances;

    Coroutine _cacheCoroutine;

    protected override void Init()
    {
      _cacheQueue = new List<QueuedObject>();
      _cachedInstances = new Dictionary<int, List<CachedObject>>();

      _cacheCoroutine = StartCoroutine(CheckCacheQueue());
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();

      StopCoroutine(_cacheCoroutine);
    }

    public GameObject GetCachedInstanceForPrefab(CachablePrefab cachablePrefab, Transform originalTransform = null)
    {
      List<CachedObject> cachedInstances = GetCachedInstances(cachablePrefab);

      CachedObject freeCachedObject = null;

      foreach ( CachedObject cachedObject in cachedInstances )
      {
        // Instances destroyed elsewhere compare equal to null through Unity's equality and are
        // skipped, though their entries stay in the list.
        if (cachedObject.IsFree && cachedObject.CachedInstance != null)
        {
          freeCachedObject = cachedObject;
          break;
        }
      }

      if (freeCachedObject == null)
      {
        // Priority 0 builds an instance immediately, so the recursive call finds that new free
        // entry on its second pass.
        CacheInstancePrefab(cachablePrefab, 0);
        return GetCachedInstanceForPrefab(cachablePrefab, originalTransform);
      }

      freeCachedObject.IsFree = false;

      if (originalTransform != null)
      {
        // SetParent with false keeps local values, and the position is then set in world space to
        // match the original.
        freeCachedObject.CachedInstance.gameObject.transform.SetParent(originalTransform.parent, false);
        freeCachedObject.CachedInstance.gameObject.transform.position = originalTransform.position;
      }

      freeCachedObject.CachedInstance.gameObject.SetActive(true);
      
      // After the last free instance is taken, this queues a spare at priority 1, so a later
      // request may not have to instantiate on the spot.
      CheckPrefabForCache(cachablePrefab, 1);

      return freeCachedObject.CachedInstance.gameObject;
    }

    public void CheckPrefabForCache(CachablePrefab cachablePrefab, int priority)
    {
      if ( cachablePrefab == null )
      {
        return;
      }

      List<CachedObject> cachedInstances = GetCachedInstances(cachablePrefab);

      bool freeExists = false;

      foreach (CachedObject cachedObject in cachedInstances)
      {
        if (cachedObject.IsFree)
        {
          freeExists = true;
          break;
        }
      }

      if (freeExists)
      {
        return;
      }

      // Only one queued entry per PrefabId: a prefab that is already waiting is not queued again,
      // whatever the new priority.
      foreach (QueuedObject queuedObject in _cacheQueue)
      {
        if (queuedObject.Prefab.PrefabId == cachablePrefab.PrefabId)
        {
          return;
        }
      }

      CacheInstancePrefab(cachablePrefab, priority);
    }

    public void FreeCachedInstance(CachablePrefab cachablePrefab)
    {
      // Deactivated before the lookup, so even an instance the cache never made is hidden.
      cachablePrefab.gameObject.SetActive(false);

      List<CachedObject> cachedInstances = GetCachedInstances(cachablePrefab);

      if ( cachedInstances == null )
      {
        return;
      }

      foreach (CachedObject cachedObject in cachedInstances)
      {
        // Compares the exact component, so the caller must pass the CachablePrefab on the
        // handed-out GameObject, not the prefab asset.
        if (cachedObject.CachedInstance != cachablePrefab)
        {
          continue;
        }

        cachedObject.IsFree = true;
        return;
      }

      // An unknown instance with a known or new PrefabId, such as one placed directly in a scene,
      // is adopted into the pool as free.
      CachedObject newCachedObject = new CachedObject
      {
        IsFree = true,
        CachedInstance = cachablePrefab
      };

      cachedInstances.Add(newCachedObject);
    }

    void CacheInstancePrefab(CachablePrefab cachablePrefab, int priority)
    {
      // Priority 0 means build now; any other value, including a negative one, goes through the
      // queue.
      if (priority == 0)
      {
        CreateInstance(cachablePrefab);
        return;
      }
      
      QueuedObject queuedObject = new QueuedObject
      {
        Priority = priority,
        Prefab = cachablePrefab
      };

      _cacheQueue.Add(queuedObject);
      _resortQueue = true;
    }

    IEnumerator CheckCacheQueue()
    {
      WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

      while (true)
      {
        yield return endOfFrame;
        
        if (_resortQueue)
        {
          _resortQueue = false;
          // CompareTo orders entries by descending Priority, so Last() below takes the smallest
          // value; for example, with priorities 5 and 1, the entry with 1 is built first.
          _cacheQueue.Sort();
        }

        if (_cacheQueue.Count > 0)
        {
          QueuedObject queuedObject = _cacheQueue.Last();
          CreateInstance(queuedObject.Prefab);

          _cacheQueue.Remove(queuedObject);
          // At most one queued build per second of scaled time, on top of the end-of-frame wait.
          yield return new WaitForSeconds(1);
        }
      }
    }

    void CreateInstance(CachablePrefab cachablePrefab)
    {
      // New instances start free and inactive and stay in the pool when handed out, marked as not
      // free.
      CachedObject cachedObject = new CachedObject
      {
        IsFree = true,
        CachedInstance = Instantiate(cachablePrefab.gameObject).GetComponent<CachablePrefab>()
      };

      cachedObject.CachedInstance.gameObject.SetActive(false);
      GetCachedInstances(cachablePrefab).Add(cachedObject);
    }

    List<CachedObject> GetCachedInstances(CachablePrefab cachablePrefab)
    {
      // Creates the list on first use, so callers always receive a list.
      if (!_cachedInstances.ContainsKey(cachablePrefab.PrefabId))
      {
        _cachedInstances.Add(cachablePrefab.PrefabId, new List<CachedObject>());
      }

      return _cachedInstances[cachablePrefab.PrefabId];
    }

    class CachedObject
    {
      public bool IsFree;
      public CachablePrefab CachedInstance;
    }

    class QueuedObject : System.IComparable
    {
      public int Priority;
      public CachablePrefab Prefab;

      #region InterfaceMethods
      public int CompareTo(object obj)
      {
        // An object that isn't a QueuedObject compares as equal.
        QueuedObject otherObject = (obj as QueuedObject);

        if (otherObject == null)
        {
          return 0;
        }

        if (Priority < otherObject.Priority)
        {
          return 1;
        }
        if (Priority > otherObject.Priority)
        {
          return -1;
        }
        return 0;
      }
      #endregion InterfaceMethods
    }
  }
}
