/*
 * Base for components that sort level objects into those inside and those outside a set of
 * circular areas attached to the owner, so that subclasses can act on either group. Once
 * activation completes, both groups are rebuilt from every level object in the level. After that,
 * level object state changes, enables and runner moves recheck single objects, and a move of the
 * owner itself rechecks all of them. Each affected component is looked up once and cached.
 * Subclasses read the result through AffectedComponents and can react to every recheck by
 * overriding OnAreasChanged.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Areas
{
    public abstract class
        AbstractAreaComponent<TComponentState, TAffectedComponent> : BaseComponent<TComponentState,
            AbstractAreaComponentStateType>
        where TComponentState : AbstractAreaComponentState
        where TAffectedComponent : IComponentAffectedByArea, IBaseComponent
    {
        /// <summary>
        /// Cache of GetComponent results. Objects lacking the component are cached as null too, so
        /// the lookup happens only once per object.
        /// </summary>
        private Dictionary<LevelObject, TAffectedComponent> _componentsByLevelObjects;
        /// <summary>
        /// A tracked object sits in exactly one of these two sets; CheckLevelObject moves it
        /// between them.
        /// </summary>
        private HashSet<LevelObject> _affectedLevelObjectsInAreas;
        private HashSet<LevelObject> _affectedLevelObjectsOutsideAreas;

        protected override void Awake()
        {
            base.Awake();

            _componentsByLevelObjects = new Dictionary<LevelObject, TAffectedComponent>();
            _affectedLevelObjectsInAreas = new HashSet<LevelObject>();
            _affectedLevelObjectsOutsideAreas = new HashSet<LevelObject>();
        }

        protected override void ActivateCurrentState()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<RunnerComponentEvent>(OnRunnerEvent);
        }

        protected override void DeactivateCurrentState()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<RunnerComponentEvent>(OnRunnerEvent);
        }

        protected override void OnActivationComplete()
        {
            // Cleared because the new state may have different areas or tags; without this,
            // members from the previous state would stay affected.
            _affectedLevelObjectsInAreas.Clear();
            _affectedLevelObjectsOutsideAreas.Clear();

            CheckAllLevelObjects();
        }

        /// <summary>
        /// Lazily evaluated, active components only. Under AllObjects, inside objects come first
        /// and outside objects follow; neither loop yields a component twice.
        /// </summary>
        protected IEnumerable<TAffectedComponent> AffectedComponents
        {
            get
            {
                // A state type other than these three enters neither branch, so nothing is
                // yielded.
                if (CurrentState.StateType == AbstractAreaComponentStateType.AllObjectsInArea ||
                    CurrentState.StateType == AbstractAreaComponentStateType.AllObjects)
                {
                    foreach (var levelObject in _affectedLevelObjectsInAreas)
                    {
                        var component = GetAffectedComponentOfLevelObject(levelObject);

                        if (component != null && component.Active)
                        {
                            yield return component;
                        }
                    }
                }

                if (CurrentState.StateType == AbstractAreaComponentStateType.AllObjectsOutsideArea ||
                    CurrentState.StateType == AbstractAreaComponentStateType.AllObjects)
                {
                    foreach (var levelObject in _affectedLevelObjectsOutsideAreas)
                    {
                        var component = GetAffectedComponentOfLevelObject(levelObject);

                        if (component != null && component.Active)
                        {
                            yield return component;
                        }
                    }
                }
            }
        }

        protected virtual void OnAreasChanged()
        {
        }

        private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
        {
            // Only the object named by the event is rechecked; every other object keeps its
            // membership.
            if (levelObjectEvent.EventSubtype == LevelObjectEventType.StateChanged ||
                levelObjectEvent.EventSubtype == LevelObjectEventType.Enabled)
            {
                CheckLevelObject(levelObjectEvent.Target);
            }
        }

        private void OnRunnerEvent(RunnerComponentEvent runnerComponentEvent)
        {
            if (runnerComponentEvent.EventSubtype != RunnerComponentEventType.Moved)
            {
                return;
            }

            // When the owner moves, all of its areas move with it, so every object is rechecked;
            // any other mover can only change its own membership.
            if (runnerComponentEvent.Target.LevelObject == LevelObject)
            {
                CheckAllLevelObjects();
            }
            else
            {
                CheckLevelObject(runnerComponentEvent.Target.LevelObject);
            }
        }

        private TAffectedComponent GetAffectedComponentOfLevelObject(LevelObject levelObject)
        {
            if (!_componentsByLevelObjects.ContainsKey(levelObject))
            {
                _componentsByLevelObjects.Add(levelObject, levelObject.GetComponent<TAffectedComponent>());
            }

            return _componentsByLevelObjects[levelObject];
        }

        private void CheckAllLevelObjects()
        {
            var levelObjects = SceneSingleton<Level.Level>.Instance.LevelObjects;

            foreach (var levelObject in levelObjects)
            {
                CheckLevelObject(levelObject);
            }
        }

        private void CheckLevelObject(LevelObject levelObject)
        {
            var component = GetAffectedComponentOfLevelObject(levelObject);

            // Inactive components are still placed by position, so their membership is right once
            // they become active again; AffectedComponents skips them meanwhile. Untagged objects
            // are not tracked.
            if (component == null || CurrentState == null)
            {
                return;
            }

            // An object that shares no tag with the state keeps whatever membership it already
            // had.
            if (!CurrentState.AffectedObjectsTags.HasIntersection(component.LevelObject.TagCollection))
            {
                return;
            }

            if (PointIsInAreas(component.AffectedPoint))
            {
                _affectedLevelObjectsInAreas.Add(levelObject);
                _affectedLevelObjectsOutsideAreas.Remove(levelObject);
            }
            else
            {
                _affectedLevelObjectsOutsideAreas.Add(levelObject);
                _affectedLevelObjectsInAreas.Remove(levelObject);
            }

            // Called after every tracked check, even when the membership did not change.
            OnAreasChanged();
        }

        private bool PointIsInAreas(Vector3 point)
        {
            // Area centers are local offsets rotated by the owner's rotation and shifted by its
            // position; scale is ignored. Example: center (1,0,0) on an owner at (10,0,0) turned
            // 90° about Y gives a world center of (10,0,-1). With radius 2, the point (10,0,0) is
            // 1 away and inside. The test is strict, so a point exactly on the rim is outside, and
            // an empty area list puts every object outside.
            return CurrentState.Areas.Any(area =>
                Vector3.Distance(point, transform.rotation * area.AreaCenter + transform.position) < area.AreaRadius);
        }
    }
}
