/*
 * Holds the state of one running level as a scene singleton and drives it from Unity messages and
 * the shared event bus. Start makes every win and lose condition listen. Each Complete condition
 * event reaches OnLevelConditionEvent, which finishes the level at most once, as failed or
 * complete; after that the clock stops and IsTaskAllowed refuses tasks. The resource table is
 * copied lazily from the config, and each count or limit change is dispatched as a
 * ResourceValueEvent. Each frame, Update advances the clock once Started is set and, unless mouse
 * input is ignored, picks the highest-priority handler under the pointer and dispatches hover,
 * press and release events.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using LevelObjectType = Belmera.Game.LevelObject.LevelObject;

namespace Belmera.Game.Level
{
    /// <summary>
    /// Runs one level: its clock, pause and start, the resource table, the active bonuses, the live level objects,
    /// the win and lose conditions, and the mouse over level objects.
    /// </summary>
    public class Level : SceneSingleton<Level>
    {
        #region Inspector fields

        /// <summary>
        /// Config asset that supplies the starting resources, the cap rule and the win and lose
        /// conditions. Start, the Resources property and condition handling read it without a null
        /// check; only OnDestroy checks it.
        /// </summary>
        [SerializeField] private LevelConfig _levelConfig;

        #endregion

        #region Private fields

        /// <summary>
        /// Working copy of the resources, keyed by resource. It stays null until the Resources
        /// property first builds it.
        /// </summary>
        private Dictionary<Resource, LimitedResourceValue> _resources;
        private readonly List<Bonus> _bonuses = new List<Bonus>();
        private bool _started;
        private bool _paused;
        private bool _finished;
        /// <summary>
        /// Time.timeScale in effect when Paused was last set to true. It is restored on unpause
        /// and, if the level is still paused, on destroy.
        /// </summary>
        private float _timeScaleBeforePause = 1f;
        /// <summary>
        /// Handler that last received MouseOver. Hover compares against it so that MouseOut and
        /// MouseOver go out only when the hovered object changes.
        /// </summary>
        private IOnLevelMouseHandler _hoveredHandler;

        #endregion

        #region Public properties

        public LevelConfig LevelConfig => _levelConfig;

        /// <summary>
        /// Seconds since the level started; it stops when the level is complete or failed.
        /// </summary>
        public float CurrentLevelTime { get; private set; }

        /// <summary>
        /// Set by the first click on an object with tasks; LevelStarted is dispatched once it is set.
        /// </summary>
        public bool Started
        {
            get => _started;
            set
            {
                // Setting the same value again dispatches nothing, so LevelStarted goes out once
                // per false-to-true change; setting it to false sends no event.
                if (_started == value)
                {
                    return;
                }

                _started = value;
                if (_started)
                {
                    EventManager.Instance.DispatchEvent(new LevelEvent(LevelEventType.LevelStarted, this));
                }
            }
        }

        /// <summary>
        /// Stops the game's time while set.
        /// </summary>
        public bool Paused
        {
            get => _paused;
            set
            {
                if (_paused == value)
                {
                    return;
                }

                _paused = value;
                if (_paused)
                {
                    // Saving the scale before zeroing it lets a custom scale, e.g. 0.5, come back
                    // on unpause instead of 1.
                    _timeScaleBeforePause = Time.timeScale;
                    Time.timeScale = 0;
                }
                else
                {
                    Time.timeScale = _timeScaleBeforePause;
                }

                EventManager.Instance.DispatchEvent(new LevelEvent(_paused ? LevelEventType.LevelPaused : LevelEventType.LevelUnpaused, this));
            }
        }

        /// <summary>
        /// While set, the level sends no mouse events, and the object under the pointer is left.
        /// </summary>
        public bool IgnoreMouse
        {
            get => _ignoreMouse;
            set
            {
                _ignoreMouse = value;
                // Clearing the hover here dispatches MouseOut for the current object, because
                // UpdateMouse does not run while this is set.
                if (_ignoreMouse)
                {
                    Hover(null);
                }
            }
        }

        private bool _ignoreMouse;

        /// <summary>
        /// The level objects now active in the scene.
        /// </summary>
        public IEnumerable<LevelObjectType> LevelObjects => FindObjectsOfType<LevelObjectType>();

        #endregion

        #region Unity messages

        /// <summary>
        /// Called once by the singleton base on registration in Awake, so the level subscribes
        /// before Start makes the conditions listen. A condition that completes inside StartListen
        /// therefore still reaches this level.
        /// </summary>
        protected override void Init()
        {
            EventManager.Instance.AddEventListener<LevelConditionEvent>(OnLevelConditionEvent);
        }

        private void Start()
        {
            // Conditions begin listening only here. A lose condition that is already met fails the
            // level before the first Update.
            foreach (var condition in _levelConfig.WinConditions.Concat(_levelConfig.LooseConditions))
            {
                condition.StartListen();
            }
        }

        private void Update()
        {
            // The clock runs only between the start and the finish. While paused, Time.deltaTime
            // is zero under a zero time scale, so the clock also halts.
            if (_started && !_finished)
            {
                CurrentLevelTime += Time.deltaTime;
            }

            if (!_ignoreMouse)
            {
                UpdateMouse();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Conditions are released so their handlers and listeners do not outlive the level.
            // The null check lets teardown proceed when no config is assigned.
            if (_levelConfig != null)
            {
                foreach (var condition in _levelConfig.WinConditions.Concat(_levelConfig.LooseConditions))
                {
                    condition.StopListen();
                }
            }

            // The null check lets teardown proceed when no event manager is left.
            EventManager.Instance?.RemoveEventListener<LevelConditionEvent>(OnLevelConditionEvent);
            // Without this, leaving the scene while paused would keep Time.timeScale at zero for
            // whatever runs next.
            if (_paused)
            {
                Time.timeScale = _timeScaleBeforePause;
            }
        }

        #endregion

        #region Resources

        private Dictionary<Resource, LimitedResourceValue> Resources
        {
            get
            {
                // Copied from the shared config asset on first use, which may come before this object's Awake.
                if (_resources == null)
                {
                    _resources = new Dictionary<Resource, LimitedResourceValue>();
                    foreach (var value in _levelConfig.OnLevelResources)
                    {
                        // Each entry is a new object, so play-time changes do not write back to
                        // the shared config asset. A resource listed twice keeps its last entry.
                        _resources[value.Resource] = new LimitedResourceValue
                        {
                            Resource = value.Resource,
                            Count = value.Count,
                            ResourceLimit = value.ResourceLimit
                        };
                    }
                }

                return _resources;
            }
        }

        public float GetResourceCount(Resource resource)
        {
            // A null resource, or one missing from the table, reads as 0 without adding an entry.
            return resource != null && Resources.TryGetValue(resource, out var value) ? value.Count : 0;
        }

        public void ModifyResourceCount(ResourceValue resourceValue)
        {
            ModifyResourceCount(resourceValue.Resource, resourceValue.Count);
        }

        /// <summary>
        /// Adds delta to the count, which never goes below zero and, where the config limits resources, above its limit.
        /// </summary>
        public void ModifyResourceCount(Resource resource, float delta)
        {
            var value = GetResourceValue(resource);
            // Worked example with count 3 and limit 5: a delta of +4 gives max(0, 7) = 7, which is
            // capped to 5 when resources are limited; a delta of -10 gives 0.
            var count = Mathf.Max(0, value.Count + delta);
            SetCount(value, _levelConfig.ResourcesAreLimited ? Mathf.Min(count, value.ResourceLimit) : count);
        }

        public void ModifyResourceLimit(Resource resource, int delta)
        {
            var value = GetResourceValue(resource);
            // Worked example with count 8 and limit 10: a delta of -4 gives limit 6, and with
            // limited resources the count is then lowered to 6.
            value.ResourceLimit += delta;
            // Listeners see the new limit before the count is clamped. The count event follows
            // only if the clamp changed the count.
            EventManager.Instance.DispatchEvent(new ResourceValueEvent(ResourceValueEventType.ResourceLimitChanged, value));

            if (_levelConfig.ResourcesAreLimited)
            {
                SetCount(value, Mathf.Min(value.Count, value.ResourceLimit));
            }
        }

        private LimitedResourceValue GetResourceValue(Resource resource)
        {
            // An unknown resource gets a new entry with the type's default count and limit, so
            // later reads and events see it.
            if (!Resources.TryGetValue(resource, out var value))
            {
                value = new LimitedResourceValue { Resource = resource };
                Resources[resource] = value;
            }

            return value;
        }

        private void SetCount(LimitedResourceValue value, float count)
        {
            // An unchanged count dispatches nothing, so an increase that is already capped at the
            // limit is silent.
            if (count == value.Count)
            {
                return;
            }

            value.Count = count;
            EventManager.Instance.DispatchEvent(new ResourceValueEvent(ResourceValueEventType.ResourceValueChanged, value));
        }

        #endregion

        #region Bonuses

        public void AddBonus(Bonus bonus)
        {
            // Adding the same bonus twice keeps a single entry.
            if (!_bonuses.Contains(bonus))
            {
                _bonuses.Add(bonus);
            }
        }

        public void RemoveBonus(Bonus bonus)
        {
            _bonuses.Remove(bonus);
        }

        public IEnumerable<T> GetBonuses<T>() where T : Bonus
        {
            // ToList returns a snapshot, so callers may add or remove bonuses while iterating the
            // result.
            return _bonuses.OfType<T>().ToList();
        }

        #endregion

        #region Level objects and tasks

        public LevelObjectType GetLevelObjectByTags(IEnumerable<string> tags)
        {
            // Each lookup scans the active scene objects anew and returns the first one that
            // shares any tag, or null.
            return LevelObjects.FirstOrDefault(levelObject => levelObject.TagCollection.HasIntersection(tags));
        }

        public LevelObjectType GetLevelObjectByPrefabId(long prefabId)
        {
            return LevelObjects.FirstOrDefault(levelObject => levelObject.PrefabId == prefabId);
        }

        public LevelObjectType GetLevelObjectByInstanceId(long instanceId)
        {
            return LevelObjects.FirstOrDefault(levelObject => levelObject.InstanceId == instanceId);
        }

        /// <summary>
        /// No task is taken once the level is complete or failed.
        /// </summary>
        public bool IsTaskAllowed(Task task)
        {
            return task != null && !_finished;
        }

        #endregion

        #region Conditions

        private void OnLevelConditionEvent(LevelConditionEvent levelConditionEvent)
        {
            // Update events are ignored, and so is every event after the level has finished, so
            // the level finishes at most once.
            if (levelConditionEvent.EventSubtype != LevelConditionEventType.Complete || _finished)
            {
                return;
            }

            // Any completed lose condition fails the level at once. A win condition's completion
            // wins only when all win conditions report IsComplete: with three of them, the first
            // two completions do nothing and the third finishes the level.
            if (_levelConfig.LooseConditions.Contains(levelConditionEvent.Target))
            {
                Finish(LevelEventType.LevelFailed);
            }
            else if (_levelConfig.WinConditions.Contains(levelConditionEvent.Target) && _levelConfig.WinConditions.All(condition => condition.IsComplete))
            {
                Finish(LevelEventType.LevelComplete);
            }
        }

        private void Finish(LevelEventType levelEventType)
        {
            // The flag is set before the dispatch, so listeners of the event already see the clock
            // stopped and tasks refused, and a condition event raised in response is ignored.
            _finished = true;
            EventManager.Instance.DispatchEvent(new LevelEvent(levelEventType, this));
        }

        #endregion

        #region Mouse

        private void UpdateMouse()
        {
            // Without a main camera there is no hover or click this frame, and the current hover
            // is kept.
            var camera = Camera.main;
            if (camera == null)
            {
                return;
            }

            // Physics2D reads only the x and y of this point.
            var point = camera.ScreenToWorldPoint(Input.mousePosition);
            // Each collider is mapped to the nearest handler on its object or its parents, and the
            // highest GetMouseHandlerPriority wins. The result is null when no handler covers the
            // point.
            var handler = Physics2D.OverlapPointAll(point)
                .Select(hit => hit.GetComponentInParent<IOnLevelMouseHandler>())
                .Where(hit => hit != null)
                .OrderByDescending(hit => hit.GetMouseHandlerPriority())
                .FirstOrDefault();

            // Hover runs before the button checks, so the MouseOver for a new handler precedes a
            // MouseDown on it in the same frame.
            Hover(handler);

            if (Input.GetMouseButtonDown(0))
            {
                // A click over empty ground still dispatches, with a null target.
                EventManager.Instance.DispatchEvent(new LevelMouseEvent(LevelMouseEventType.MouseDown, handler));
            }

            if (Input.GetMouseButtonUp(0))
            {
                EventManager.Instance.DispatchEvent(new LevelMouseEvent(LevelMouseEventType.MouseUp, handler));
            }
        }

        private void Hover(IOnLevelMouseHandler handler)
        {
            // An unchanged hover sends nothing. On a change, the old handler gets MouseOut before
            // the new one gets MouseOver.
            if (handler == _hoveredHandler)
            {
                return;
            }

            if (_hoveredHandler != null)
            {
                EventManager.Instance.DispatchEvent(new LevelMouseEvent(LevelMouseEventType.MouseOut, _hoveredHandler));
            }

            _hoveredHandler = handler;

            if (_hoveredHandler != null)
            {
                EventManager.Instance.DispatchEvent(new LevelMouseEvent(LevelMouseEventType.MouseOver, _hoveredHandler));
            }
        }

        #endregion
    }
}
