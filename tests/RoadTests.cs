/*
 * Exercises the road graph. It checks how blockers splice their waypoints into a way or merge them
 * with an existing one, and remove them when their resource is spent. It checks how a moving
 * runner's waypoint is linked to the edge it travels, and how path, nearest, random and
 * tagged-waypoint queries respect tag filters and blockers. Levels, roads, ways and runners come
 * from the LevelKit and SimulationKit helpers; Engine.Step and Run advance the simulation before
 * the graph is checked.
 */
namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using Belmera.Game.LevelObject.Components.RoadBlocker;
    using Belmera.Game.LevelObject.Components.Runner;
    using Belmera.Game.Road;
    using UnityEngine;
    using Xunit;
    using static LevelKit;
    using static SimulationKit;

    public class RoadTests : TestBase
    {
        [Fact]
        public void ObjectsSpliceOrMergeTheirWaypointsIntoTheRoadAndTakeThemOutAgain()
        {
            var saw = Resource("Saw");
            var level = Level();
            var road = Road();
            // Three waypoints along the x axis, at 0, 4 and 8, linked a–b–c.
            var way = Way(new[] { "road" }, new Vector2(0, 0), new Vector2(4, 0), new Vector2(8, 0));
            var (a, b, c) = (way[0], way[1], way[2]);
            var events = Heard<WaypointEvent>();
            // One saw tree lies near the middle of edge a–b, the other almost on c.
            Place(Tree(saw), new Vector3(2, 0.2f));
            Place(Tree(saw), new Vector3(8, 0.1f));
            Engine.Step();

            // The first blocker is spliced into a–b, so a's only neighbor is now x. The second, at
            // c's position, replaces c: its only neighbor is b, and c leaves the road.
            var x = Assert.IsType<RoadBlockerWaypoint>(Assert.Single(a.Neighbors));
            var y = Assert.IsType<RoadBlockerWaypoint>(b.Neighbors.Single(p => p != x));
            Assert.Equal((new Vector3(2, 0.2f), new Vector3(8, 0.1f)), (x.Position, y.Position));
            Assert.Equal(new IWaypoint[] { b }, y.Neighbors);
            Assert.False(road.CheckRoadContainsWaypoint(c));
            // Spending the saw removes both blockers, restores a–b–c and emits two added events
            // followed by two removed events, in that order.
            level.ModifyResourceCount(saw, 1);

            Assert.Equal(new IWaypoint[] { b }, a.Neighbors);
            Assert.Equal(new IWaypoint[] { a, c }, b.Neighbors.OrderBy(p => p.Position.x));
            Assert.True(road.CheckRoadContainsWaypoint(c) && !road.CheckRoadContainsWaypoint(x));
            Assert.Equal(new[] { (WaypointEventType.WaypointAdded, x), (WaypointEventType.WaypointAdded, y), (WaypointEventType.WaypointRemoved, x), (WaypointEventType.WaypointRemoved, y) },
                events.Select(e => (e.EventSubtype, (RoadBlockerWaypoint)e.Target)));
        }

        [Fact]
        public void MovingWaypointStaysOnTheRoadLinkedToTheEdgeItIsOn()
        {
            Level();
            var road = Road();
            var way = Way(new[] { "road" }, new Vector2(0, 0), new Vector2(4, 0), new Vector2(8, 0));
            // Tagging the last waypoint "end" gives the runner's TaggedWaypoint state its target.
            Engine.Set(way[2], "_tags", Tags("road", "end"));
            var runner = Place(Runner("Runner", new[] { "unit" }, new[] { State("Go") }, Run(RunnerStateType.TaggedWaypoint, "Go", 4, "end")), new Vector3(0, 0))
                .GetComponent<RunnerComponent>();

            // The runner is stopped past x = 5, between b and c. Its waypoint must link to those
            // two, and it is the nearest road waypoint to (5.5, 1).
            Engine.RunUntil(() => runner.transform.position.x > 5, 4);

            Assert.Equal(new IWaypoint[] { way[1], way[2] }, runner.Waypoint.Neighbors.OrderBy(p => p.Position.x));
            Assert.True(road.CheckRoadContainsWaypoint(runner.Waypoint));
            Assert.Same(runner.Waypoint, road.GetNearestWaypoint(new Vector3(5.5f, 1), Tags("road")));
        }

        [Fact]
        public void RunnerOffTheRoadDrawsNoRandomTargetAndStaysOnTheRoadWhenMoved()
        {
            Level();
            var road = Road();
            // Placed at (0, 5) on a road with no way, so a Random state has nothing to draw.
            var rover = Place(Runner("Rover", new[] { "unit" }, new[] { State("Roam") }, Run(RunnerStateType.Random, "Roam")), new Vector3(0, 5)).GetComponent<RunnerComponent>();
            Engine.Run(2);

            Assert.Null(rover.TargetWaypoint);
            // After a move and UpdateWaypoint, the runner's waypoint is still on the road but has
            // no neighbors.
            rover.transform.position = new Vector3(1, 5);
            road.UpdateWaypoint(rover.Waypoint);
            Assert.Empty(rover.Waypoint.Neighbors);
            Assert.True(road.CheckRoadContainsWaypoint(rover.Waypoint));
        }

        [Fact]
        public void ShortestPathKeepsToTheGivenTagsAndBlockersCloseTheWay()
        {
            var saw = Resource("Saw");
            var level = Level();
            var road = Road();
            // Two routes from s to e: a water route through w at (2, 0.5), and a road route over
            // r1 (0, 3) and r2 (4, 3).
            var s = Point(new Vector2(0, 0), "road", "water");
            var e = Point(new Vector2(4, 0), "road", "water", "goal");
            var w = Point(new Vector2(2, 0.5f), "water");
            var r1 = Point(new Vector2(0, 3), "road");
            var r2 = Point(new Vector2(4, 3), "road");
            Link(s, w, e);
            Link(s, r1, r2, e);
            Lay(s, e, w, r1, r2);
            Stack<IWaypoint> path = new Stack<IWaypoint>();

            // The road-only route is 3 + 4 + 3 = 10. With water allowed, s–w–e is 2 × √(2² + 0.5²)
            // ≈ 2 × 2.0616 = 4.123.
            Assert.Equal(10, road.GetDistanceAndFillPath(s, e, Tags("road"), ref path), 3);
            Assert.Equal(new IWaypoint[] { s, r1, r2, e }, path);
            Assert.Equal(4.123f, road.GetDistanceAndFillPath(s, e, Tags("road", "water"), ref path), 3);
            Assert.Equal(new IWaypoint[] { s, w, e }, path);
            // A path from a waypoint to itself has length 0 and holds only that waypoint.
            Assert.Equal(0, road.GetDistanceAndFillPath(e, e, Tags("road"), ref path));
            Assert.Equal(new IWaypoint[] { e }, path);
            Assert.Same(e, road.GetWaypointContainingTags(e, Tags("road"), Tags("goal")));
            // From (1, 2.8), w is the nearest water point at about 2.51, while s is about 2.97.
            // With no filter, r1 wins at about 1.02.
            Assert.Same(w, road.GetNearestWaypoint(new Vector3(1, 2.8f), Tags("water")));
            Assert.Same(r1, road.GetNearestWaypoint(new Vector3(1, 2.8f)));
            var rover = Place(Runner("Rover", new[] { "unit" }, new[] { State("Roam") }, Run(RunnerStateType.Random, "Roam")), Vector3.zero).GetComponent<RunnerComponent>();
            Engine.Run(2);
            // Thirty draws, plus the runner's target, must give more than one waypoint, and only
            // road-tagged ones.
            var drawn = Enumerable.Range(0, 30).Select(_ => road.GetRandomWaypoint(rover.Waypoint, Tags("road"))).Append(rover.TargetWaypoint).Distinct().ToList();
            Assert.True(drawn.Count > 1 && drawn.All(p => new IWaypoint[] { s, r1, r2, e }.Contains(p)));

            // A saw at (2, 3) blocks the r1–r2 edge, cutting the road route while the water route
            // stays open.
            Place(Tree(saw), new Vector3(2, 3));
            Engine.Step();

            Assert.Same(e, road.GetWaypointContainingTags(s, Tags("water"), Tags("goal")));
            Assert.Null(road.GetWaypointContainingTags(s, Tags("road"), Tags("goal")));
            // allowBlocked lets the search pass the blocker. HasPath comes back once the saw is
            // spent.
            Assert.Same(e, road.GetWaypointContainingTags(s, Tags("road"), Tags("goal"), allowBlocked: true));
            Assert.False(road.HasPath(s, e, Tags("road")));
            level.ModifyResourceCount(saw, 1);
            Assert.True(road.HasPath(s, e, Tags("road")));
        }
    }
}
