namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using Belmera.Common.Triggers;
    using Belmera.Game.LevelObject;
    using Belmera.Game.LevelObject.Components.Common.Waypoints;
    using Belmera.Game.LevelObject.Components.RoadBlocker;
    using Belmera.Game.LevelObject.Components.Runner;
    using Belmera.Game.LevelObject.Components.Runner.Waypoint;
    using Belmera.Game.LevelObject.Components.Work;
    using Belmera.Game.LevelObject.Components.Work.Waypoint;
    using Belmera.Game.LevelObject.Components.Worker;
    using Belmera.Game.Resources;
    using Belmera.Game.Road;
    using Belmera.Game.TaskManagement;
    using Belmera.Utils.Tags;
    using UnityEngine;
    using static LevelKit;
    using Task = Belmera.Game.TaskManagement.Task;

    /// <summary>
    /// The road and the working level objects of a level, built from the real components: scene waypoints, units that run
    /// along "road" ways, and houses whose work is done at their spots.
    /// </summary>
    public static class SimulationKit
    {
        public static TagCollection Tags(params string[] tags) => new TagCollection(tags);

        /// <summary>The road and the task manager of the scene.</summary>
        public static Road Road()
        {
            new GameObject("TaskManager").AddComponent<TaskManager>();
            return new GameObject("Road").AddComponent<Road>();
        }

        /// <summary>Scene waypoints at the points, each linked with the next, put on the road.</summary>
        public static WaypointObject[] Way(string[] tags, params Vector2[] points) => Lay(Link(points.Select(p => Point(p, tags)).ToArray()));

        /// <summary>A "road" way along y = 0 through x = 0 (a "base" point), 3, 6 and 8.</summary>
        public static WaypointObject[] Street()
        {
            var street = Way(new[] { "road" }, new Vector2(0, 0), new Vector2(3, 0), new Vector2(6, 0), new Vector2(8, 0));
            Engine.Set(street[0], "_tags", Tags("road", "base"));
            return street;
        }

        /// <summary>The work spot of a house: 1 below it.</summary>
        public static WorkWaypoint[] Door => new[] { Spot<WorkWaypoint>(0, -1, 0.3f, "road") };

        /// <summary>A scene waypoint that is not on the road until Lay.</summary>
        public static WaypointObject Point(Vector2 at, params string[] tags)
        {
            var go = new GameObject("Waypoint");
            go.SetActive(false);
            go.transform.position = at;
            return Engine.Set(go.AddComponent<WaypointObject>(), "_tags", Tags(tags));
        }

        public static WaypointObject[] Link(params WaypointObject[] chain)
        {
            for (int i = 1; i < chain.Length; i++)
            {
                chain[i - 1].NeighborWaypointObjects.Add(chain[i]);
                chain[i].NeighborWaypointObjects.Add(chain[i - 1]);
            }
            return chain;
        }

        public static WaypointObject[] Lay(params WaypointObject[] points)
        {
            foreach (var point in points) point.gameObject.SetActive(true);
            return points;
        }

        /// <summary>A waypoint of a level object, at an offset from it.</summary>
        public static T Spot<T>(float x, float y, float radius, params string[] tags) where T : AbstractWaypoint, new()
        {
            var spot = Engine.Set(new T(), "_relativePosition", new Vector3(x, y));
            Engine.Set(spot, "_tags", Tags(tags));
            return Engine.Set(spot, "_toleranceRadius", radius);
        }

        /// <summary>A waypoints component state with its spots, which count as unblocked while a "road" way leads to a
        /// "base" point.</summary>
        public static TState Spots<TState>(string field, object spots, params string[] states) where TState : new()
        {
            var state = ComponentState<TState>(AbstractWaypointsComponentStateType.UnlockByAnyWaypoint, states);
            Engine.Set(state, "_basePointTagCollection", Tags("base"));
            try { Engine.Set(state, "_possibleWayTags", Tags("road")); } catch (System.MissingFieldException) { }
            return Engine.Set(state, field, spots);
        }

        /// <summary>A fallen tree blocking the "road" ways at its spot until it is Cleared (when the level holds a saw).</summary>
        public static GameObject Tree(Resource saw)
        {
            var prefab = Prefab("Tree", new[] { "tree" }, State("Down", Transition(ResourceAtLeast(saw, 1), "Cleared")), State("Cleared"));
            Engine.Set(prefab.AddComponent<RoadBlockerComponent, RoadBlockerComponentState>(
                Spots<RoadBlockerComponentState>("_waypoints", new List<RoadBlockerWaypoint> { Spot<RoadBlockerWaypoint>(0, 0, 0.5f, "road") }, "Down")),
                "_possibleWayTags", Tags("road"));
            return prefab;
        }

        /// <summary>A trigger on an event of the object that owns the transition.</summary>
        public static T Owner<T>(object eventType) where T : BaseTrigger =>
            Engine.Set(Trigger<T>(eventType), "_targetType", TriggerWithLevelObjectType.TriggerOwner);

        public static RunnerComponentState Run(RunnerStateType type, string state, float speed = 6, string target = "", bool unload = false)
        {
            var run = ComponentState<RunnerComponentState>(type, state);
            var onRoad = Engine.Set(new RunnerComponentStateSpeedParameter(), "_speed", speed);
            Engine.Set(run, "_speedParameters", new List<RunnerComponentStateSpeedParameter> { Engine.Set(onRoad, "_tags", Tags("road")) });
            Engine.Set(run, "_targetWaypointTags", Tags(target));
            return Engine.Set(run, "_clearBackpackOnArrival", unload);
        }

        /// <summary>A runner on "road" ways, with an animator; its own waypoint is active in every state.</summary>
        public static GameObject Runner(string name, string[] tags, LevelObjectState[] states, params RunnerComponentState[] runs)
        {
            var prefab = Prefab(name, tags, states);
            prefab.AddComponent<Animator>();
            prefab.AddComponent<RunnerWaypointComponent, RunnerWaypointComponentState>(
                Spots<RunnerWaypointComponentState>("_waypoint", Spot<RunnerWaypoint>(0, 0, 0.3f, "road"), states.Select(s => s.Name).ToArray()));
            prefab.AddComponent<RunnerComponent, RunnerComponentState>(runs);
            return prefab;
        }

        /// <summary>A worker of that kind: Idle (free) until it gets a task, then it runs there and works; when the task
        /// ends it returns to a "base" point, empties its backpack into the level there and is Idle again.</summary>
        public static GameObject Crew(WorkerResource kind)
        {
            var prefab = Runner(kind.name, new[] { "unit" }, new[]
                {
                    State("Idle", Transition(Owner<WorkerComponentTrigger>(WorkerComponentEventType.TaskRecieved), "Run")),
                    State("Run", Transition(Owner<WorkerComponentTrigger>(WorkerComponentEventType.TaskComplete), "Return"),
                        Transition(Owner<WorkerComponentTrigger>(WorkerComponentEventType.TaskCancelled), "Return")),
                    State("Return", Transition(Owner<RunnerComponentTrigger>(RunnerComponentEventType.CompleteRunning), "Idle")),
                },
                Run(RunnerStateType.Idle, "Idle"), Run(RunnerStateType.Task, "Run"), Run(RunnerStateType.TaggedWaypoint, "Return", target: "base", unload: true));
            prefab.AddComponent<WorkerComponent, WorkerComponentState>(
                Engine.Set(ComponentState<WorkerComponentState>(WorkerComponentStateType.Active, "Idle"), "_resource", kind),
                Engine.Set(ComponentState<WorkerComponentState>(WorkerComponentStateType.Busy, "Run", "Return"), "_resource", kind));
            return prefab;
        }

        /// <summary>A burning house offering the task, worked on at its spots; it is Safe once the task completes.</summary>
        public static GameObject House(Task task, float workTime, WorkStateType type, WorkWaypoint[] spots, params ResourceValue[] loot)
        {
            var prefab = Prefab("House", new[] { "house" },
                State("Fire", new[] { task }, Transition(Owner<TaskTrigger>(TaskManagerEventType.TaskComplete), "Safe")), State("Safe"));
            prefab.AddComponent<WorkWaypointComponent, WorkWaypointComponentState>(Spots<WorkWaypointComponentState>("_waypoints", spots.ToList(), "Fire"));
            var work = Engine.Set(ComponentState<WorkComponentState>(type, "Fire"), "_workTime", workTime);
            if (loot.Length > 0)
            {
                var share = System.Activator.CreateInstance(typeof(WorkComponentState).GetNestedType("ResourcesForWorker", System.Reflection.BindingFlags.NonPublic), true);
                var shares = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(share.GetType()));
                shares.Add(Engine.Set(share, "_resourceValues", loot.ToList()));
                Engine.Set(work, "_resourceValuesForWorkers", shares);
            }
            prefab.AddComponent<WorkComponent, WorkComponentState>(work);
            return prefab;
        }
    }
}
