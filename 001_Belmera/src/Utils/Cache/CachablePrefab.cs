/*
 * Marks a GameObject for PrefabsCache, which groups instances by PrefabId; both ids are serialized
 * fields that this class only reads.
 */
using UnityEngine;

namespace Belmera.Utils.Cache
{
  [DisallowMultipleComponent]
  public class CachablePrefab : MonoBehaviour
  {
    [SerializeField, ReadOnly] private int _prefabId;
    [SerializeField, ReadOnly] private int _instanceId;

    public int PrefabId => _prefabId;
    public int InstanceId => _instanceId;
  }
}
