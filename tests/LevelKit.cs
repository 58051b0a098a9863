namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Belmera.Common.Events;
    using Belmera.Common.Triggers;
    using Belmera.Game.LevelObject;
    using Belmera.Game.LevelObject.Components;
    using Belmera.Game.Resources;
    using Belmera.Utils.Cache;
    using Belmera.Utils.Tags;
    using RescueTeam.Level;
    using UnityEngine;
    using static TestBase;
    using LevelCondition = Belmera.Game.Level.LevelCondition;
    using LevelConfig = Belmera.Game.Level.LevelConfig;
    using LevelObject = Belmera.Game.LevelObject.LevelObject;
    using Resource = Belmera.Game.Resources.Resource;
    using Task = Belmera.Game.TaskManagement.Task;
    using TaskCost = Belmera.Game.TaskManagement.TaskCost;

    /// <summary>
    /// Builds a level scene from the real classes: a main camera, a PrefabsCache, and a RescueTeamLevel holding its config;
    /// and the assets and level-object prefabs a level uses. Fields are set through Engine.Set, as the scene data would.
    /// </summary>
    public static class LevelKit
    {
        static int _lastPrefabId;

        /// <summary>The level scene: camera at (0, 0, -10) tagged MainCamera, PrefabsCache, and the level with config
        /// (an empty RescueTeamLevelConfig when null). The level starts its conditions on the first frame.</summary>
        public static RescueTeamLevel Level(LevelConfig config = null)
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);
            new GameObject("PrefabsCache").AddComponent<PrefabsCache>();
            var level = new GameObject("Level").AddComponent<RescueTeamLevel>();
            Engine.Set(level, "_levelConfig", config ?? Config());
            return level;
        }

        public static RescueTeamLevelConfig Config(params LimitedResourceValue[] resources) => Config<RescueTeamLevelConfig>(resources);

        public static T Config<T>(params LimitedResourceValue[] resources) where T : RescueTeamLevelConfig
        {
            var config = Asset<T>("Level01");
            config.OnLevelResources.AddRange(resources);
            return config;
        }

        /// <summary>Adds a win goal counting on trigger.</summary>
        public static RescueTeamLevelGoal Win(this RescueTeamLevelConfig config, BaseTrigger trigger)
        {
            var goal = Engine.Set(new RescueTeamLevelGoal(), "_trigger", trigger);
            ((List<RescueTeamLevelGoal>)config.WinConditions).Add(goal);
            return goal;
        }

        /// <summary>Adds a lose condition counting on trigger.</summary>
        public static LevelCondition Lose(this RescueTeamLevelConfig config, BaseTrigger trigger)
        {
            var condition = Engine.Set(new LevelCondition(), "_trigger", trigger);
            ((List<LevelCondition>)config.LooseConditions).Add(condition);
            return condition;
        }

        public static Resource Resource(string name) => Asset<Resource>(name);

        public static WorkerResource Worker(string name, params WorkerResource[] canActAs)
        {
            var worker = Asset<WorkerResource>(name);
            return Engine.Set(worker, "_canActAs", canActAs.ToList());
        }

        public static LimitedResourceValue Stock(Resource resource, float count, int limit = 0) =>
            new LimitedResourceValue { Resource = resource, Count = count, ResourceLimit = limit };

        public static ResourceValue Value(Resource resource, float count) => new ResourceValue { Resource = resource, Count = count };

        public static TaskCost Cost(Resource resource, int count)
        {
            var cost = (TaskCost)RuntimeHelpers.GetUninitializedObject(typeof(TaskCost));
            Engine.Set(cost, "_resource", resource);
            return Engine.Set(cost, "_resourceCount", count);
        }

        public static Task Task(string name, params TaskCost[] costs) => Engine.Set(Asset<Task>(name), "_taskCostsNew", costs.ToList());

        /// <summary>A trigger asset counting needed events of eventType; with tags, only for level objects having one of them.</summary>
        public static T Trigger<T>(object eventType, int needed = 1, params string[] tags) where T : BaseTrigger
        {
            var trigger = Asset<T>(typeof(T).Name);
            Engine.Set(trigger, "_eventType", eventType);
            Engine.Set(trigger, "_neededCount", needed);
            if (tags.Length > 0)
            {
                Engine.Set(trigger, "_targetType", TriggerWithLevelObjectType.LevelObjectWithTags);
                Engine.Set(trigger, "_targetTags", new TagCollection(tags));
            }
            return trigger;
        }

        /// <summary>Completes once the level holds at least count of resource.</summary>
        public static ResourceValueTrigger ResourceAtLeast(Resource resource, float count)
        {
            var trigger = Trigger<ResourceValueTrigger>(ResourceValueEventType.ResourceValueChanged);
            Engine.Set(trigger, "_resource", resource);
            return Engine.Set(trigger, "_resourceCount", Engine.Set(new Belmera.Utils.ValueComparer(), "_value", count));
        }

        public static LevelObjectStatesList States(params string[] names) => Engine.Set(new LevelObjectStatesList(), "_levelObjectStateNames", names.ToList());

        /// <summary>A level-object state whose animator state has the same name.</summary>
        public static LevelObjectState State(string name, params TriggeredStateTransition[] transitions) => State(name, new Task[0], transitions);

        public static LevelObjectState State(string name, IEnumerable<Task> tasks, params TriggeredStateTransition[] transitions)
        {
            var state = new LevelObjectState();
            Engine.Set(state, "_name", name);
            Engine.Set(state, "_animatorStateName", name);
            Engine.Set(state, "_tasks", tasks.ToList());
            return Engine.Set(state, "_stateTransitions", transitions.ToList());
        }

        /// <summary>When trigger completes, the object goes to targetState, of targetPrefab when given (else of itself).</summary>
        public static TriggeredStateTransition Transition(BaseTrigger trigger, string targetState, GameObject targetPrefab = null)
        {
            var description = new StateTransitionDescription();
            Engine.Set(description, "_targetStateName", targetState);
            Engine.Set(description, "_targetLevelObject", targetPrefab);
            var transition = Engine.Set(new TriggeredStateTransition(), "_trigger", trigger);
            return Engine.Set(transition, "_states", new List<StateTransitionDescription> { description });
        }

        /// <summary>A level-object prefab with a unique prefab id, a 1x1 BoxCollider2D, the tags and the states; it starts in
        /// the first state.</summary>
        public static GameObject Prefab(string name, IEnumerable<string> tags, params LevelObjectState[] states)
        {
            var prefab = Engine.CreatePrefab(name, typeof(LevelObject), typeof(BoxCollider2D));
            Numbered(prefab);
            var levelObject = prefab.GetComponent<LevelObject>();
            Engine.Set(levelObject, "_tagCollection", new TagCollection(tags));
            Engine.Set(levelObject, "_states", states.ToList());
            levelObject.CurrentStateName = states.FirstOrDefault()?.Name;
            return prefab;
        }

        /// <summary>Gives the prefab's CachablePrefab a prefab id no other prefab of the run has.</summary>
        public static CachablePrefab Numbered(GameObject prefab) => Engine.Set(prefab.GetComponent<CachablePrefab>(), "_prefabId", ++_lastPrefabId);

        /// <summary>A component state active in the listed level-object states.</summary>
        public static TState ComponentState<TState>(object stateType, params string[] levelObjectStates) where TState : new()
        {
            var state = Engine.Set(new TState(), "_levelObjectStatesList", States(levelObjectStates));
            return Engine.Set(state, "_stateType", stateType);
        }

        /// <summary>Adds a level-object component with its states to a prefab.</summary>
        public static TComponent AddComponent<TComponent, TState>(this GameObject prefab, params TState[] states) where TComponent : Component =>
            Engine.Set(prefab.AddComponent<TComponent>(), "_componentStates", states.ToList());

        /// <summary>An instance of prefab from the PrefabsCache, at position; it takes its state at the end of the frame.</summary>
        public static LevelObject Place(GameObject prefab, Vector3 position = default)
        {
            var instance = PrefabsCache.Instance.GetCachedInstanceForPrefab(prefab.GetComponent<CachablePrefab>());
            instance.transform.position = position;
            return instance.GetComponent<LevelObject>();
        }

        /// <summary>The instances of prefab now taken from the pool (active).</summary>
        public static List<GameObject> Taken(GameObject prefab) => Object.FindObjectsOfType<CachablePrefab>()
            .Where(c => c.PrefabId == prefab.GetComponent<CachablePrefab>().PrefabId).Select(c => c.gameObject).ToList();

        /// <summary>The events of type T dispatched from now on.</summary>
        public static List<T> Heard<T>() where T : BaseEvent
        {
            var heard = new List<T>();
            EventManager.Instance.AddEventListener<T>(heard.Add);
            return heard;
        }

        /// <summary>Puts the pointer over a world point.</summary>
        public static void PointAt(Vector3 world) => Input.mousePosition = Camera.main.WorldToScreenPoint(world);

        /// <summary>Presses the left button over a world point for one frame, then releases it for one frame.</summary>
        public static void Click(Vector3 world)
        {
            PointAt(world);
            Input.SetMouseButton(0, true);
            Engine.Step();
            Input.SetMouseButton(0, false);
            Engine.Step();
        }
    }
}
