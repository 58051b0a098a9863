/*
 * Runs the task manager against real houses and crews built by SimulationKit, with a task queued
 * directly through TaskManager.Instance. It checks which worker a task picks and what costs are
 * charged and refunded. It also checks how a work speed bonus shortens the work, and that a worker
 * returns to a "base" point and empties its backpack there. Events are recorded through
 * TaskInQueueEvent listeners, and each test steps once before adding tasks so components have
 * started.
 */
namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using Belmera.Game.Bonuses.LevelObjectBonuses;
    using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
    using Belmera.Game.LevelObject.Components.Work;
    using Belmera.Game.LevelObject.Components.Work.Waypoint;
    using Belmera.Game.LevelObject.Components.Worker;
    using Belmera.Game.TaskManagement;
    using UnityEngine;
    using Xunit;
    using static LevelKit;
    using static SimulationKit;

    public class TaskTests : TestBase
    {
        [Fact]
        public void NearestFitWorkerRunsToTheQueuedTaskWorksItAtItsSpeedAndBringsItsBackpackHome()
        {
            var water = Resource("Water");
            var gold = Resource("Gold");
            var fireman = Worker("Fireman");
            // The test relies on a Chief being able to fill a Fireman cost.
            var chief = Worker("Chief", fireman);
            var level = Level(Config(Stock(water, 5)));
            Road();
            Street();
            // Queuing charges 2 water and one fireman worker; completing it queues "Rebuild" as
            // its next task.
            var extinguish = Engine.Set(Task("Extinguish", Cost(water, 2), Cost(fireman, 1)), "_nextTask", Task("Rebuild"));
            var houses = House(extinguish, 2, WorkStateType.WorkStartsWithOneWorker, Door, Value(gold, 3));
            var house = Place(houses, new Vector3(8, 1));
            // The fireman at x = 0 and the chief at x = 3 both fit the cost, and the chief is
            // nearer the door at (8, 0). The Medic at x = 6 is nearest but does not fit.
            var far = Place(Crew(fireman), new Vector3(0, 0));
            var near = Place(Crew(chief), new Vector3(3, 0));
            var nearest = Place(Crew(Worker("Medic")), new Vector3(6, 0));
            // Doubles the work speed of the house while "Fire", so the work time of 2 takes about
            // 1 s, as asserted below.
            var faster = Engine.Set(Asset<WorkSpeedBonus>("Faster"), "_speedModifier", 2f);
            Engine.Set(faster, "_type", Belmera.Game.Bonuses.BonusType.Endless);
            Engine.Set(faster, "_affectedLevelObjects", new List<AffectedLevelObject> { Engine.Set(Engine.Set(new AffectedLevelObject(), "_targetGameObject", houses), "_levelObjectStatesList", States("Fire")) });
            faster.Activate();
            var tasks = new List<(TaskInQueueEvent e, float time, Vector3 chief)>();
            // Records each task event with its time and where the chief stood then.
            Belmera.Common.Events.EventManager.Instance.AddEventListener<TaskInQueueEvent>(e => tasks.Add((e, Time.time, near.transform.position)));
            Engine.Step();

            TaskManager.Instance.AddTask(house, extinguish);
            TaskManager.Instance.AddTask(house, extinguish);
            // The same task added twice charges water once, 5 - 2 = 3, and the event list below
            // holds a single TaskQueued for it.
            Assert.Equal(3, level.GetResourceCount(water));
            Assert.True(Engine.RunUntil(() => house.CurrentStateName == "Safe", 10));
            Engine.Step();

            Assert.Equal(new[] { (TaskManagerEventType.TaskQueued, extinguish), (TaskManagerEventType.TaskStarted, extinguish), (TaskManagerEventType.TaskComplete, extinguish), (TaskManagerEventType.TaskQueued, extinguish.NextTask) },
                tasks.Select(t => (t.e.EventSubtype, t.e.Target.Task)));
            Assert.Equal(new[] { near.GetComponent<WorkerComponent>() }, tasks[1].e.Target.Workers);
            Assert.InRange(tasks[2].time - tasks[1].time, 0.9f, 1.2f);
            // Work starts only once the chief is within 0.6 of the door point.
            Assert.InRange(Vector3.Distance(tasks[1].chief, new Vector3(8, 0)), 0, 0.6f);
            // The other crews never move, and no gold arrives while the chief still carries it.
            Assert.Equal((new Vector3(0, 0), new Vector3(6, 0), 0f), (far.transform.position, nearest.transform.position, level.GetResourceCount(gold)));
            Assert.True(Engine.RunUntil(() => near.CurrentStateName == "Idle", 10));
            // The house's loot of 3 gold reaches the level only once the chief is back at the base
            // point near x = 0.
            Assert.Equal(3, level.GetResourceCount(gold));
            Assert.InRange(near.transform.position.x, -0.6f, 0.6f);
        }

        [Fact]
        public void CancelledTaskRefundsItsCostsAndSendsItsWorkerBack()
        {
            var water = Resource("Water");
            var fireman = Worker("Fireman");
            var level = Level(Config(Stock(water, 5)));
            Road();
            Street();
            var extinguish = Task("Extinguish", Cost(water, 2), Cost(fireman, 1));
            var house = Place(House(extinguish, 1, WorkStateType.WorkStartsWithOneWorker, Door), new Vector3(8, 1));
            var crew = Place(Crew(fireman), new Vector3(0, 0));
            var tasks = Heard<TaskInQueueEvent>();
            Engine.Step();
            TaskManager.Instance.AddTask(house, extinguish);
            Engine.RunUntil(() => crew.transform.position.x > 4, 5);

            // Cancel while the fireman is halfway along the street.
            TaskManager.Instance.CancelTask(tasks[0].Target);

            // The water cost comes back at once: 3 after queuing, 5 after cancelling.
            Assert.Equal(5, level.GetResourceCount(water));
            Assert.True(Engine.RunUntil(() => crew.CurrentStateName == "Idle", 5));
            Engine.RunSeconds(2);
            Assert.Equal(new[] { TaskManagerEventType.TaskQueued, TaskManagerEventType.TaskCancelled }, tasks.Select(e => e.EventSubtype));
            // The house stays burning, and the fireman ends back at its base near x = 0.
            Assert.Equal("Fire", house.CurrentStateName);
            Assert.InRange(crew.transform.position.x, 0, 0.4f);
        }

        [Fact]
        public void TasksCompletedInTheSameFrameEachQueueTheirNextTask()
        {
            Level();
            Road();
            // One task instance with a next task, shared by two houses.
            var extinguish = Engine.Set(Task("Extinguish"), "_nextTask", Task("Rebuild"));
            var houses = new[] { Place(House(extinguish, 1, WorkStateType.WorkStartsWithOneWorker, Door), new Vector3(2, 1)), Place(House(extinguish, 1, WorkStateType.WorkStartsWithOneWorker, Door), new Vector3(6, 1)) };
            var tasks = Heard<TaskInQueueEvent>();
            Engine.Step();
            TaskManager.Instance.AddTask(houses[0], extinguish);
            TaskManager.Instance.AddTask(houses[1], extinguish);

            // Both complete before any step, yet each house queues its own Rebuild, in the same
            // order.
            TaskManager.Instance.CompleteTask(tasks[0].Target);
            TaskManager.Instance.CompleteTask(tasks[1].Target);
            Engine.Step();

            Assert.Equal(houses, tasks.Where(e => e.EventSubtype == TaskManagerEventType.TaskQueued && e.Target.Task == extinguish.NextTask).Select(e => e.Target.Initiator));
        }

        [Fact]
        public void EachGivenWorkerTakesOneWorkerCostSoAllOfThemStartTheWork()
        {
            var fireman = Worker("Fireman");
            Level();
            Road();
            Street();
            var pair = Task("Carry", Cost(fireman, 1), Cost(fireman, 1));
            // WorkStartsWithAllWorkers with two door spots: work starts only once both workers are
            // there.
            var house = Place(House(pair, 1, WorkStateType.WorkStartsWithAllWorkers, Door.Concat(new[] { Spot<WorkWaypoint>(-1, -1, 0.3f, "road") }).ToArray()), new Vector3(8, 1));
            var crews = new[] { Place(Crew(fireman), new Vector3(0, 0)), Place(Crew(fireman), new Vector3(3, 0)) }.Select(c => c.GetComponent<WorkerComponent>()).ToList();
            var tasks = Heard<TaskInQueueEvent>();
            Engine.Step();

            // Passing the workers directly lets each one fill one of the two fireman costs, so no
            // worker cost is left to fill.
            TaskManager.Instance.AddTask(house, pair, crews);

            Assert.Equal(crews, tasks[0].Target.Workers);
            Assert.Empty(tasks[0].Target.WorkerCosts);
            Assert.True(Engine.RunUntil(() => house.CurrentStateName == "Safe", 10));
        }
    }
}
