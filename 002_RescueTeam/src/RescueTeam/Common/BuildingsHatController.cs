/*
 * Listens for unit-base events and shows a hat marker above each base, creating that base's hat on
 * its first event and reusing it afterwards. Hats are taken from the scene's prefab cache,
 * parented under this object, raised by a fixed offset and given a sprite chosen by matching
 * prefab ids. Bases whose prefab id appears in the exception list never get a hat. The dictionary
 * holds one hat per base, so repeat events only call ShowHat again.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.UnitsBase;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;
using Belmera.Common.Events;

namespace RescueTeam.Common
{
    public class BuildingsHatController : MonoBehaviour
    {
        [SerializeField] private GameObject _unitBaseHatPrefab;
        /// <summary>
        /// Read from the hat prefab in Awake and passed to PrefabsCache as the key for requesting
        /// instances.
        /// </summary>
        private CachablePrefab _cachableUnitBaseHat;

        /// <summary>
        /// Entries are matched by the CachablePrefab id of their base, not by object identity, so
        /// every instance of one base prefab gets the same sprite.
        /// </summary>
        [SerializeField] private List<BuildingHatSprite> _unitBaseHat;
        /// <summary>
        /// A base is skipped when its PrefabId equals the id of any entry here. An empty list means
        /// no base is excepted.
        /// </summary>
        [SerializeField] private List<CachablePrefab> _exceptionBases;


        private List<BaseHats> _spawnedUnitsBaseHats;
        /// <summary>
        /// The ContainsKey check in CheckBaseHatList keeps each base to a single hat.
        /// </summary>
        private Dictionary<UnitsBaseComponent, BaseHats> _unitBaseComponentHatDictionary;

        /// <summary>
        /// Set in Awake. A base at (2, 0, 5) gets its hat at (2, 0.4, 5).
        /// </summary>
        private Vector3 _fixPosition;

        private void Awake()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<UnitsBaseComponentEvent>(OnUnitsBaseComponentEvent);
            _spawnedUnitsBaseHats = new List<BaseHats>();
            _unitBaseComponentHatDictionary = new Dictionary<UnitsBaseComponent, BaseHats>();
            _fixPosition = new Vector3(0f, 0.4f, 0f);

            _cachableUnitBaseHat = _unitBaseHatPrefab.GetComponent<CachablePrefab>();
        }

        private void OnDestroy()
        {
            var eventManager = SceneSingleton<EventManager>.Instance;
            // The instance can be null during teardown. In that case no listener is removed.
            if (eventManager == null)
            {
                return;
            }
            eventManager.RemoveEventListener<UnitsBaseComponentEvent>(OnUnitsBaseComponentEvent);
        }

        private void OnUnitsBaseComponentEvent(UnitsBaseComponentEvent unitsBaseComponentEvent)
        {
            // Excepted bases return before any hat is created or looked up, so the indexer below
            // is reached only for bases that get a hat.
            if (CheckOnException(unitsBaseComponentEvent.Target))
            {
                return;
            }
            CheckBaseHatList(unitsBaseComponentEvent.Target);
            // The entry exists here because CheckBaseHatList has either just added this base or
            // found it already present.
            _unitBaseComponentHatDictionary[unitsBaseComponentEvent.Target].ShowHat();
        }

        private void CheckBaseHatList(UnitsBaseComponent unitsBaseComponent)
        {
            // This repeats the caller's exception test. Either condition returns without spawning
            // anything.
            if (_unitBaseComponentHatDictionary.ContainsKey(unitsBaseComponent)
                || CheckOnException(unitsBaseComponent))
            {
                return;
            }

            var unitBaseHatInsance = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_cachableUnitBaseHat);
            
            // The parent is set without keeping world position, and the next line then places the
            // hat explicitly at the base's world position plus the offset.
            unitBaseHatInsance.transform.SetParent(transform, false);
            unitBaseHatInsance.transform.position = unitsBaseComponent.GetComponent<Transform>().position + _fixPosition;
            var baseHats = unitBaseHatInsance.GetComponent<BaseHats>();
            // GetSpriteForBase returns null after logging an error when no entry matches, and Init
            // still receives that null.
            baseHats.Init(unitsBaseComponent, GetSpriteForBase(unitsBaseComponent));
            _spawnedUnitsBaseHats.Add(unitBaseHatInsance.GetComponent<BaseHats>());
            _unitBaseComponentHatDictionary.Add(unitsBaseComponent, baseHats);
        }

        private bool CheckOnException(UnitsBaseComponent unitsBaseComponent)
        {
            foreach (var base_ in _exceptionBases)
            {
                if (base_.PrefabId == unitsBaseComponent.GetComponent<CachablePrefab>().PrefabId)
                {
                    return true;
                }
            }
            return false;
        }
        
        private Sprite GetSpriteForBase(UnitsBaseComponent unitBaseComponent)
        {
            foreach (var baseHat in _unitBaseHat)
            {
                // The first matching entry wins, so later entries with the same prefab id are
                // never reached.
                if (GetPrefabID(baseHat.UnitsBaseComponent) == GetPrefabID(unitBaseComponent))
                {
                    return baseHat.UnitsBaseSprite;
                }
            }
            Debug.LogError($"no sprite for UnitBase");
            return null;
        }

        private int GetPrefabID(UnitsBaseComponent unitBaseComponent)
        {
            return unitBaseComponent.GetComponent<CachablePrefab>().PrefabId;
        }
    }
}
