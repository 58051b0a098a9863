/*
 * Builds small levels from real game components with the LevelKit and SimulationKit helpers,
 * drives time through Engine, and checks positions, state names, resource counts, GUI labels and
 * heard events. Each test first places its prefabs and steps once so components start. Only then
 * does it start the level, place the acting object, add a resource, click or run the clock to fire
 * transitions. The tests cover producers, passengers on a transport, health and visibility areas,
 * a units base with a win trigger, blocked path markers and the timing overlay.
 */
namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using Belmera.Game.Level;
    using Belmera.Game.LevelObject.Components.Common.Areas;
    using Belmera.Game.LevelObject.Components.Common.Waypoints;
    using Belmera.Game.LevelObject.Components.Health;
    using Belmera.Game.LevelObject.Components.HealthArea;
    using Belmera.Game.LevelObject.Components.Passenger;
    using Belmera.Game.LevelObject.Components.Producer;
    using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
    using Belmera.Game.LevelObject.Components.Producer.ObjectProducer.Waypoint;
    using Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer;
    using Belmera.Game.LevelObject.Components.RoadBlocker;
    using Belmera.Game.LevelObject.Components.Runner;
    using Belmera.Game.LevelObject.Components.Transport;
    using Belmera.Game.LevelObject.Components.UnitsBase;
    using Belmera.Game.LevelObject.Components.UnitsBase.Waypoint;
    using Belmera.Game.LevelObject.Components.Visibility;
    using Belmera.Game.LevelObject.Components.VisibilityArea;
    using Belmera.Game.LevelObject.Components.Work;
    using Belmera.Game.LevelObject.Components.Work.Waypoint;
    using Belmera.Game.Resources;
    using Belmera.Game.TaskManagement;
    using Belmera.Game.UI;
    using Belmera.Utils.Cache;
    using UnityEngine;
    using Xunit;
    using static LevelKit;
    using static SimulationKit;
    using LevelObject = Belmera.Game.LevelObject.LevelObject;

    public class SimulationTests : TestBase
    {
        /// <summary>
        /// Matches by name prefix, so every placed or produced copy of a prefab counts.
        /// FindObjectsOfType returns only active objects, so instances freed back to the prefab
        /// cache drop out of the count.
        /// </summary>
        static List<LevelObject> Active(string name) => Object.FindObjectsOfType<LevelObject>().Where(o => o.name.StartsWith(name)).ToList();

        /// <summary>A nest laying two eggs at its spots every second, waiting for them to be gathered.</summary>
        static GameObject Nest(GameObject egg)
        {
            var nest = Prefab("Nest", new[] { "nest" }, State("On"));
            // With the nest at (0, 5), these offsets put eggs at (1, 5) and (-1, 5), the positions
            // the first test asserts.
            var spots = new List<ObjectProducerWaypoint> { Spot<ObjectProducerWaypoint>(1, 0, 0.3f, "road"), Spot<ObjectProducerWaypoint>(-1, 0, 0.3f, "road") };
            nest.AddComponent<ObjectProducerWaypointComponent, ObjectProducerWaypointComponentState>(Spots<ObjectProducerWaypointComponentState>("_waypoints", spots, "On"));
            // The same description is listed twice below, so each cycle asks for two eggs, each
            // starting in its "Laid" state.
            var laid = Engine.Set(Engine.Set(new ProducedObjectDescription(), "_producedObject", egg), "_levelObjectStateName", "Laid");
            // The eggs are laid every second, but a new cycle waits until the previous eggs are
            // gathered; the first test checks both rules.
            var laying = Engine.Set(ComponentState<ObjectProducerComponentState>(BaseProducerComponentStateType.ContinuousProducingWithWaitGathering, "On"), "_time", 1f);
            nest.AddComponent<ObjectProducerComponent, ObjectProducerComponentState>(Engine.Set(laying, "_objects", new List<ProducedObjectDescription> { laid, laid }));
            return nest;
        }

        [Fact]
        public void ProducersStartWithTheLevelAndObjectsComeAgainOnlyOnceGathered()
        {
            var water = Resource("Water");
            var level = Level();
            Road();
            // Both producers are placed before the level starts, so the first two seconds show
            // that nothing is produced until Started is set.
            Place(Nest(Prefab("Egg", new[] { "egg" }, State("Laid"))), new Vector3(0, 5));
            var well = Prefab("Well", new[] { "well" }, State("On"));
            var pumping = Engine.Set(ComponentState<ResourceValueProducerComponentState>(BaseProducerComponentStateType.ContinuousProducingWithoutWaitGathering, "On"), "_time", 1f);
            well.AddComponent<ResourceValueProducerComponent, ResourceValueProducerComponentState>(Engine.Set(pumping, "_resourceValues", new List<ResourceValue> { Value(water, 3) }));
            Place(well);
            Engine.RunSeconds(2);
            Assert.Empty(Active("Egg"));

            level.Started = true;
            Engine.RunSeconds(1.5f);
            var eggs = Active("Egg");
            // One cycle of 1 s has passed since the start: one egg at each spot, ordered by x as
            // (-1, 5), (1, 5).
            Assert.Equal(new[] { new Vector3(-1, 5), new Vector3(1, 5) }, eggs.Select(e => e.transform.position).OrderBy(p => p.x));
            Assert.All(eggs, e => Assert.Equal("Laid", e.CurrentStateName));
            // The well adds 3 water per 1 s cycle, so after 1.5 s it has produced once: 3.
            Assert.Equal(3, level.GetResourceCount(water));
            Engine.RunSeconds(2);
            // The nest still holds its two ungathered eggs, while the well does not wait: at 3.5 s
            // it has produced three times, 3 + 3 + 3 = 9.
            Assert.Equal(2, Active("Egg").Count);
            Assert.Equal(9, level.GetResourceCount(water));

            // Freeing an egg's cached instance is what counts as gathering it here.
            foreach (var egg in eggs) PrefabsCache.Instance.FreeCachedInstance(egg.GetComponent<CachablePrefab>());
            Engine.RunSeconds(1.5f);
            Assert.Equal(2, Active("Egg").Count);

            // The rock sits exactly on the left spot at (-1, 5), so the next cycle lays only at
            // the free right spot.
            var rock = Place(Prefab("Rock", new[] { "rock" }, State("Lying")), new Vector3(-1, 5));
            foreach (var egg in Active("Egg")) PrefabsCache.Instance.FreeCachedInstance(egg.GetComponent<CachablePrefab>());
            Engine.RunSeconds(1.5f);
            var alone = Assert.Single(Active("Egg"));
            foreach (var gathered in new[] { alone, rock }) PrefabsCache.Instance.FreeCachedInstance(gathered.GetComponent<CachablePrefab>());
            // Once the egg and the rock are gathered, no egg comes after 0.7 s, but two come after
            // 1.2 s, so the 1 s cycle restarts from the gathering.
            Engine.RunSeconds(0.7f);
            Assert.Empty(Active("Egg"));
            Engine.RunSeconds(0.5f);
            Assert.Equal(2, Active("Egg").Count);
        }

        [Fact]
        public void PassengersNearTheLandingBoardRideWithTheTransportAndGetOffAtTheirExitPoint()
        {
            Level();
            Road();
            // A two-point road from (0, 0) to (10, 0); its far end is tagged "dock", the target of
            // the boat's Sail run.
            Engine.Set(Way(new[] { "road" }, new Vector2(0, 0), new Vector2(10, 0))[1], "_tags", Tags("road", "dock"));
            // The "shore" point at (10, 3) is laid but not linked; with RoadPointWithTag as the
            // exit type it is where passengers get off.
            Lay(Point(new Vector2(10, 3), "shore"));
            var victim = Prefab("Victim", new[] { "victim" }, State("Wait", Transition(Owner<PassengerComponentTrigger>(PassengerComponentEventType.TransportArrived), "Aboard")),
                State("Aboard", Transition(Owner<PassengerComponentTrigger>(PassengerComponentEventType.ExitFromTransport), "Saved")), State("Saved"));
            var waiting = ComponentState<PassengerComponentState>(PassengerComponentStateType.WaitTransport, "Wait");
            var aboard = ComponentState<PassengerComponentState>(PassengerComponentStateType.InTransport, "Aboard");
            // Both passenger states carry the same transport, drop and exit settings, so they
            // apply while waiting and while aboard.
            foreach (var state in new[] { waiting, aboard })
            {
                Engine.Set(state, "_transportTags", Tags("boat"));
                Engine.Set(state, "_dropPointTags", Tags("shore"));
                Engine.Set(state, "_exitPointType", PassengerExitPointType.RoadPointWithTag);
            }
            victim.AddComponent<PassengerComponent, PassengerComponentState>(waiting, aboard);
            // Near stands 0.5 from the landing point (0, 1), inside its radius of 1; far stands 2
            // away, outside it.
            var near = Place(victim, new Vector3(0, 1.5f));
            var far = Place(victim, new Vector3(0, 3));
            // Stepping here lets both victims enter "Wait" before the boat exists.
            Engine.Step();
            var boat = Runner("Boat", new[] { "boat" }, new[]
                {
                    State("Land", Transition(Owner<TransportComponentTrigger>(TransportComponentEventType.LandingCompleted), "Sail")),
                    State("Sail", Transition(Owner<RunnerComponentTrigger>(RunnerComponentEventType.CompleteRunning), "Unload")), State("Unload"),
                },
                Run(RunnerStateType.Idle, "Land"), Run(RunnerStateType.TaggedWaypoint, "Sail", 6, "dock"), Run(RunnerStateType.Idle, "Unload"));
            var landing = ComponentState<TransportComponentState>(TransportComponentStateType.Landing, "Land");
            // The landing takes up to 2 passengers within 1 of (0, 1), over the 0.5 s landing time
            // set below.
            Engine.Set(Engine.Set(Engine.Set(landing, "_landingPoint", new Vector3(0, 1)), "_landingRadius", 1f), "_maxCountPassenger", 2);
            boat.AddComponent<TransportComponent, TransportComponentState>(Engine.Set(landing, "_landingTime", 0.5f),
                ComponentState<TransportComponentState>(TransportComponentStateType.Transporting, "Sail"), ComponentState<TransportComponentState>(TransportComponentStateType.Unloading, "Unload"));
            var events = Heard<PassengerComponentEvent>();
            var sailing = Place(boat);

            Engine.RunUntil(() => sailing.transform.position.x > 5, 5);
            // The near victim boards and rides along, keeping an offset of (0, 1.5) from the boat.
            Assert.Equal(("Aboard", sailing.transform.position + new Vector3(0, 1.5f)), (near.CurrentStateName, near.transform.position));
            Assert.True(Engine.RunUntil(() => near.CurrentStateName == "Saved", 5));

            Assert.Equal(new Vector3(10, 3), near.transform.position);
            // The far victim never boarded: it stays waiting where it was placed, and it alone
            // receives LandingFailed.
            Assert.Equal(("Wait", new Vector3(0, 3)), (far.CurrentStateName, far.transform.position));
            Assert.Equal(far, Assert.Single(events, e => e.EventSubtype == PassengerComponentEventType.LandingFailed).Target.LevelObject);
        }

        [Fact]
        public void AreasChangeTheHealthOfObjectsInsideAndHideThemUntilTheyGo()
        {
            var wind = Resource("Wind");
            var level = Level();
            var person = Prefab("Person", new[] { "victim" }, State("Idle"));
            // The health component is active in "Idle", the only state of the person, with a
            // maximum of 100.
            person.AddComponent<HealthComponent, HealthComponentState>(Engine.Set(ComponentState<HealthComponentState>(HealthComponentStateType.BaseHealth, "Idle"), "_maximumHealth", 100f));
            person.AddComponent<VisibilityComponent, VisibilityComponentState>(ComponentState<VisibilityComponentState>(VisibilityComponentStateType.HiddenIfFullyInInvisibleAreas, "Idle"));
            // (1, 0) lies within the radius 2 of the smoke's areas, and (5, 0) lies outside it.
            var inside = Place(person, new Vector3(1, 0));
            var outside = Place(person, new Vector3(5, 0));
            Engine.Step();
            var smoke = Prefab("Smoke", new[] { "smoke" }, State("Thick", Transition(ResourceAtLeast(wind, 1), "Gone")), State("Gone"));
            // The smoke hurts by 10 every 0.5 s while "Thick"; after 1.1 s that is two ticks, 100
            // to 80, as asserted below.
            smoke.AddComponent<HealthAreaComponent, HealthAreaComponentState>(Engine.Set(Engine.Set(Area<HealthAreaComponentState>("Thick"), "_healthModifier", -10f), "_timeInterval", 0.5f));
            smoke.AddComponent<VisibilityAreaComponent, VisibilityAreaComponentState>(Engine.Set(Area<VisibilityAreaComponentState>("Thick"), "_visibilityAreaEffect", VisibilityAreaEffect.Hide));
            var shown = Heard<VisibilityComponentEvent>();
            Place(smoke);

            Engine.RunSeconds(1.1f);
            Assert.Equal((80f, 100f), (inside.GetComponent<HealthComponent>().CurrentHealth, outside.GetComponent<HealthComponent>().CurrentHealth));
            Assert.Equal((false, true), (inside.GetComponent<VisibilityComponent>().Visible, outside.GetComponent<VisibilityComponent>().Visible));
            // The wind turns the smoke "Gone", where neither area state is active. Damage stops at
            // 80, and the hidden person is shown again.
            level.ModifyResourceCount(wind, 1);
            Engine.RunSeconds(1);

            Assert.Equal(80f, inside.GetComponent<HealthComponent>().CurrentHealth);
            // Exactly two visibility events arrive, both for the inside person: Hidden, then
            // Visible. The outside person never changes.
            Assert.Equal(new[] { (VisibilityComponentEventType.Hidden, inside), (VisibilityComponentEventType.Visible, inside) }, shown.Select(e => (e.EventSubtype, e.Target.LevelObject)));
        }

        [Fact]
        public void AnObjectThatLeavesAnAreaWhileItsHealthIsOffIsNotHurtThereOnceItIsBack()
        {
            var alarm = Resource("Alarm");
            var level = Level();
            Road();
            // The fleeing target: a point at (6, 0) tagged "far", 6 from the smoke at the road's
            // start.
            Engine.Set(Way(new[] { "road" }, new Vector2(0, 0), new Vector2(6, 0))[1], "_tags", Tags("road", "far"));
            var smoke = Prefab("Smoke", new[] { "smoke" }, State("Thick"));
            smoke.AddComponent<HealthAreaComponent, HealthAreaComponentState>(Engine.Set(Engine.Set(Area<HealthAreaComponentState>("Thick"), "_healthModifier", -10f), "_timeInterval", 0.5f));
            Place(smoke);
            Engine.Step();
            // Health is active only in "Idle" and "Rest", so it is off during "Flee", while the
            // person runs out of the smoke's radius of 2.
            var person = Runner("Person", new[] { "victim" }, new[] { State("Idle", Transition(ResourceAtLeast(alarm, 1), "Flee")),
                    State("Flee", Transition(Owner<RunnerComponentTrigger>(RunnerComponentEventType.CompleteRunning), "Rest")), State("Rest") },
                Run(RunnerStateType.Idle, "Idle"), Run(RunnerStateType.TaggedWaypoint, "Flee", 6, "far"), Run(RunnerStateType.Idle, "Rest"));
            person.AddComponent<HealthComponent, HealthComponentState>(Engine.Set(ComponentState<HealthComponentState>(HealthComponentStateType.BaseHealth, "Idle", "Rest"), "_maximumHealth", 100f));
            var fleeing = Place(person);
            var health = fleeing.GetComponent<HealthComponent>();
            Engine.RunSeconds(1.1f);
            // Standing in the smoke in "Idle" for 1.1 s costs some health.
            Assert.True(health.CurrentHealth < 100f);

            level.ModifyResourceCount(alarm, 1);
            Assert.True(Engine.RunUntil(() => fleeing.CurrentStateName == "Rest", 5));
            Engine.RunSeconds(1.1f);

            // At rest the person stands near (6, 0), out of the smoke's reach. Its health reads
            // the full 100 and stays there through a further 1.1 s.
            Assert.InRange(fleeing.transform.position.x, 5f, 6f);
            Assert.Equal(100f, health.CurrentHealth);
        }

        /// <summary>An area state acting on "victim" objects within 2 of the area's owner.</summary>
        static T Area<T>(string state) where T : AbstractAreaComponentState, new()
        {
            // Only objects tagged "victim" are affected, so both tests' people count while the
            // smoke itself does not.
            var area = Engine.Set(ComponentState<T>(AbstractAreaComponentStateType.AllObjectsInArea, state), "_affectedObjectsTags", Tags("victim"));
            // A single circular area of radius 2 around the owner.
            return Engine.Set(area, "_areas", new List<Area> { Engine.Set(new Area(), "_areaRadius", 2f) });
        }

        [Fact]
        public void UnitsBaseCountsRunnersArrivingAndLeavingAndItsTriggerComparesTheCount()
        {
            var alarm = Resource("Alarm");
            var power = Resource("Power");
            var config = Config();
            // The level is won by a UnitArrived event whose units count compares with 2, so the
            // second arrival completes it.
            var full = Trigger<UnitsBaseComponentTrigger>(UnitsBaseComponentEventType.UnitArrived);
            config.Win(Engine.Set(full, "_unitsCount", Engine.Set(new Belmera.Utils.ValueComparer(), "_value", 2f)));
            var level = Level(config);
            Road();
            Engine.Set(Way(new[] { "road" }, new Vector2(0, 0), new Vector2(6, 0))[1], "_tags", Tags("road", "far"));
            // The station stays "Closed" until power arrives; its waypoint and base are active
            // only in "On".
            var station = Prefab("Station", new[] { "station" }, State("Closed", Transition(ResourceAtLeast(power, 1), "On")), State("On"));
            // The base spot is the station's own point, tagged "road" and "base", and marked as
            // unable to be blocked.
            var spot = Engine.Set(Spots<UnitsBaseWaypointComponentState>("_waypoint", Spot<UnitsBaseWaypoint>(0, 0, 0.5f, "road", "base"), "On"), "_canBeBlocked", false);
            station.AddComponent<UnitsBaseWaypointComponent, UnitsBaseWaypointComponentState>(spot);
            station.AddComponent<UnitsBaseComponent, UnitsBaseComponentState>(ComponentState<UnitsBaseComponentState>(UnitsBaseStateType.Idle, "On"));
            var units = Place(station).GetComponent<UnitsBaseComponent>();
            var moves = Heard<UnitsBaseComponentEvent>();
            var ends = Heard<LevelEvent>();
            Engine.Step();
            var scout = Runner("Scout", new[] { "unit" }, new[] { State("Rest", Transition(ResourceAtLeast(alarm, 1), "Go")), State("Go") },
                Run(RunnerStateType.Idle, "Rest"), Run(RunnerStateType.TaggedWaypoint, "Go", 6, "far"));

            Place(scout, Vector3.zero);
            Engine.Run(3);
            // The scout stands on the spot, but the station is still closed, so no unit is
            // counted.
            Assert.Equal(0, units.UnitsOnBaseCount);
            level.ModifyResourceCount(power, 1);
            Engine.Run(3);
            // Once the station opens, the scout already standing there counts as arrived; one unit
            // does not reach the win count yet.
            Assert.Equal(1, units.UnitsOnBaseCount);
            Assert.Empty(ends);
            // The second scout at (0.2, 0) lies within the spot's tolerance of 0.5, making two
            // units and firing the level's completion once.
            Place(scout, new Vector3(0.2f, 0));
            Engine.Run(3);
            Assert.Equal(2, units.UnitsOnBaseCount);
            Assert.Equal(LevelEventType.LevelComplete, Assert.Single(ends).EventSubtype);
            // The alarm sends both scouts to "far", so each one leaves and the count falls back to
            // 0.
            level.ModifyResourceCount(alarm, 1);
            Engine.Run(3);

            Assert.Equal(0, units.UnitsOnBaseCount);
            Assert.Equal(new[] { UnitsBaseComponentEventType.UnitArrived, UnitsBaseComponentEventType.UnitArrived, UnitsBaseComponentEventType.UnitLeft, UnitsBaseComponentEventType.UnitLeft },
                moves.Select(e => e.EventSubtype));
        }

        [Fact]
        public void ClickOnAHouseThatCannotBeReachedLaysThePathMarkersAndTakesThemAway()
        {
            var saw = Resource("Saw");
            var level = Level();
            Road();
            Street();
            var house = Place(House(Task("Extinguish"), 1, WorkStateType.WorkStartsWithOneWorker, Door), new Vector3(8, 1));
            // Three cacheable marker prefabs; the order fixes the indexes used by Laid: 0 Blocked,
            // 1 Cross, 2 Free.
            var marks = new[] { "Blocked", "Cross", "Free" }.Select(name => Numbered(Engine.CreatePrefab(name, typeof(CachablePrefab)))).ToArray();
            // The drawer stays inactive while its icon fields are set, so the component is enabled
            // only once they hold the markers.
            var drawer = new GameObject("BlockedPathDrawer");
            drawer.SetActive(false);
            var icons = drawer.AddComponent<BlockedPathDrawer>();
            // The field name comes from the marker name, e.g. "Cross" gives "_crossIcon".
            foreach (var mark in marks) Engine.Set(icons, "_" + mark.name.ToLower() + "Icon", mark.gameObject);
            drawer.SetActive(true);
            var blocking = Heard<WorkWaypointComponentEvent>();
            // The tree's blocker spot at (1.5, 0.1) lies on the street between x = 0 and x = 3.
            // Without a saw it stays "Down" and blocks the way from the base.
            Place(Tree(saw), new Vector3(1.5f, 0.1f));
            Engine.Step();
            List<Vector3> Laid(int mark) => Taken(marks[mark].gameObject).Select(g => g.transform.position).ToList();

            Click(house.transform.position);
            Assert.True(Engine.RunUntil(() => Laid(1).Count == 1, 3));

            // The cross lands on the house's door point: the house at (8, 1) plus the door offset
            // (0, -1) gives (8, 0).
            Assert.Equal(new Vector3(8, 0), Laid(1)[0]);
            // At least two Free and two Blocked markers are laid, and every Free marker lies at a
            // smaller x than any Blocked one.
            Assert.True(Laid(2).Count > 1 && Laid(0).Count > 1 && Laid(2).Max(p => p.x) < Laid(0).Min(p => p.x));
            // Within 3 s every marker is taken away again.
            Assert.True(Engine.RunUntil(() => Laid(0).Count + Laid(1).Count + Laid(2).Count == 0, 3));
            // The saw clears the tree; a second click then lays no Free markers.
            level.ModifyResourceCount(saw, 1);
            Click(house.transform.position);
            Engine.RunSeconds(1);
            Assert.Empty(Laid(2));
            // The house's work spots report Blocked once while the tree is down, then Unblocked
            // once it is cleared.
            Assert.Equal(new[] { WaypointsComponentEventType.Blocked, WaypointsComponentEventType.Unblocked }, blocking.Select(e => e.EventSubtype));
        }

        [Fact]
        public void TimingOverlayShowsHowLongProducersRunnersAndWorkHaveGoneOnAndCountsTasks()
        {
            var fireman = Worker("Fireman");
            var level = Level();
            Road();
            Street();
            // The task costs one fireman, so the crew placed below is sent to the house.
            var extinguish = Task("Extinguish", Cost(fireman, 1));
            var house = Place(House(extinguish, 2, WorkStateType.WorkStartsWithOneWorker, Door), new Vector3(8, 1));
            Place(Crew(fireman), Vector3.zero);
            Place(Nest(Prefab("Egg", new[] { "egg" }, State("Laid"))), new Vector3(0, 5));
            new GameObject("TimingDebugger").AddComponent<TimingDebugger>().ShowInfo = true;
            var started = Heard<TaskInQueueEvent>();
            // Collects every numeric GUI label, without duplicates, in ascending order.
            List<float> Times() => GUI.Labels.Select(l => float.TryParse(l, out var t) ? t : -1).Where(t => t >= 0).Distinct().OrderBy(t => t).ToList();
            Engine.Step();

            level.Started = true;
            Engine.RunSeconds(0.5f);
            TaskManager.Instance.AddTask(house, extinguish);
            Engine.RunSeconds(0.3f);
            // 0.3 s after the task and 0.8 s after the start, two times show: about 0.3, as long
            // as the task has run, and about 0.8, as long as the level has run.
            Assert.Equal(2, Times().Count);
            Assert.InRange(Times()[0], 0.2f, 0.4f);
            Assert.InRange(Times()[1], 0.7f, 0.9f);
            Assert.Contains("Tasks complete: 0", GUI.Labels);
            // Two task events mean the task was queued and then started, once the fireman reached
            // the door.
            Assert.True(Engine.RunUntil(() => started.Count == 2, 5));
            Engine.RunSeconds(1);
            // One second into the work, a single time of about 1 is shown.
            Assert.InRange(Assert.Single(Times()), 0.9f, 1.1f);
            Assert.True(Engine.RunUntil(() => house.CurrentStateName == "Safe", 5));
            Engine.Step();

            // The extra step lets the overlay show the completed task in its count.
            Assert.Contains("Tasks complete: 1", GUI.Labels);
        }
    }
}
