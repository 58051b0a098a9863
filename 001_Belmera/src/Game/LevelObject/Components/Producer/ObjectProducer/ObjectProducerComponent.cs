/*
 * Produces game objects at waypoint positions when the base production cycle completes. Each
 * description in the state is spawned from the prefab cache at the next waypoint, wrapping around
 * when waypoints run out, and the spawned objects are tracked. The speed modifier is the product
 * of all level speed bonuses that affect this object and is recomputed on bonus events. The state
 * type decides whether a new cycle starts right away, waits until every spawned object is
 * disabled, or is skipped while a non-worker object still stands on the spawn point.
 */
using System.Collections.Generic;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer.Waypoint;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(ObjectProducerWaypointComponent))]
    public class ObjectProducerComponent : BaseProducerComponent<ObjectProducerComponentState>
    {
        private ObjectProducerWaypointComponent _waypointComponent;
        /// <summary>
        /// Objects spawned by the latest cycle. When the last of them sends a Disabled event, a new
        /// cycle starts.
        /// </summary>
        private HashSet<GameObject> _producedObjects;
        
        public IEnumerable<ProducedObjectDescription> ObjectsToBeProduced()
        {
            // Returns null while the component has no current state.
            return CurrentState?.Objects;
        }
        
        protected override void Awake()
        {
            base.Awake();
            _producedObjects = new HashSet<GameObject>();
            _waypointComponent = GetComponent<ObjectProducerWaypointComponent>();
        }

        protected override void ActivateCurrentState()
        {
            base.ActivateCurrentState();
            // Listeners are added after base activation has already started a cycle. This is safe
            // because the first tick comes 0.1 seconds later, after RefreshResultSpeedBonus has
            // set the modifier.
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            RefreshResultSpeedBonus();
        }

        protected override void DeactivateCurrentState()
        {
            base.DeactivateCurrentState();
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        }

        private void OnBonusEvent(BonusEvent bonusEvent)
        {
            // Only speed bonuses that affect this object matter. The total is then rebuilt from
            // every bonus the level reports, not just the one in the event.
            if (!(bonusEvent.Target is ObjectProducerSpeedBonus speedBonus) || speedBonus == null || !speedBonus.IsLevelObjectAffected(LevelObject))
            {
                return;
            }
            RefreshResultSpeedBonus();
        }
        
        protected override void RefreshResultSpeedBonus()
        {
            // The modifier is reset and rebuilt as a product. For example, affecting bonuses of
            // 1.5 and 2 give 3, so a 6-second cycle takes about 2 seconds. Without a level
            // instance the modifier stays 1 and the animator is not updated.
            SpeedModifier = 1.0f;
            if (SceneSingleton<Level.Level>.Instance == null)
            {
                return;
            }

            foreach (ObjectProducerSpeedBonus speedBonus in 
                SceneSingleton<Level.Level>.Instance.GetBonuses<ObjectProducerSpeedBonus>())
            {
                if (speedBonus.IsLevelObjectAffected(LevelObject))
                {
                    SpeedModifier *= speedBonus.SpeedModifier;
                }
            }
            base.RefreshResultSpeedBonus();
        }

        protected override void StartProducing()
        {
            base.StartProducing();
            // StartProduce is dispatched even when the base returned early because the level had
            // not started. It is sent again when LevelStarted restarts the cycle.
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.StartProduce, this));
        }

        protected override void Produce()
        {
            // The enumerator is moved onto the first waypoint. Each object then takes the next
            // waypoint in order.
            IEnumerator<ObjectProducerWaypoint> waypointEnumerator = _waypointComponent.Waypoints.GetEnumerator();
            waypointEnumerator.MoveNext();
            foreach (ProducedObjectDescription producedObjectDescription in CurrentState.Objects)
            {
                // In ContinuousProducingWithWaitGathering, spawning waits while any non-worker
                // level object is within 0.1 units of the current waypoint.
                if (CurrentState?.StateType == BaseProducerComponentStateType.ContinuousProducingWithWaitGathering)
                {
                    foreach (LevelObject levelObject in SceneSingleton<Level.Level>.Instance.LevelObjects)
                    {
                        if(levelObject.GetComponent<WorkerComponent>()!=null)
                        {
                            continue;
                        }
                        // Returning here reports Produced but skips StopProducing, so the
                        // coroutine keeps running and tries again after another full cycle.
                        // Objects placed earlier in this call stay spawned.
                        if (Vector3.Distance(levelObject.transform.position, waypointEnumerator.Current.Position) < 0.1f)
                        {
                            SceneSingleton<Belmera.Common.Events.EventManager>.Instance.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.Produced, this));
                            return;
                        }
                    }
                }
                GameObject producedObject = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(producedObjectDescription.ProducedObject.GetComponent<CachablePrefab>(), transform);
                producedObject.transform.position = waypointEnumerator.Current.Position;
                 
                // Tracked so that OnLevelObjectEvent can tell when all of this cycle's objects are
                // gone.
                _producedObjects.Add(producedObject);

                LevelObject producedLevelObject = producedObject.GetComponent<LevelObject>();
                if(producedLevelObject != null)
                {
                    producedLevelObject.CurrentStateName = producedObjectDescription.LevelObjectStateName;
                }
                
                // Waypoints are reused cyclically. For example, 3 objects and 2 waypoints are
                // placed at waypoints 0, 1 and 0.
                if (!waypointEnumerator.MoveNext())
                {
                    waypointEnumerator.Reset();
                    waypointEnumerator.MoveNext();
                }
            }
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.Produced, this));
            // Production stops after a full spawn. Unless the state is
            // ContinuousProducingWithoutWaitGathering, it restarts only when every tracked object
            // is disabled or the state is activated again.
            StopProducing();
            if(CurrentState?.StateType != BaseProducerComponentStateType.ContinuousProducingWithoutWaitGathering)
            {
                return;
            }
            // In ContinuousProducingWithoutWaitGathering the tracked objects are forgotten and the
            // next cycle starts at once.
            _producedObjects.Clear();
            StartProducing();
        }

        private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
        {
            // Only Disabled events for objects this producer spawned are handled.
            if(levelObjectEvent.EventSubtype != LevelObjectEventType.Disabled || !_producedObjects.Contains(levelObjectEvent.Target.gameObject)) 
            {
                  return;
            }
            _producedObjects.Remove(levelObjectEvent.Target.gameObject);
            // A new cycle starts only when the last tracked object is gone. This also happens
            // after a OneTimeProducing product.
            if(_producedObjects.Count == 0)
            {
                StartProducing();
            }
        }
    }
}
