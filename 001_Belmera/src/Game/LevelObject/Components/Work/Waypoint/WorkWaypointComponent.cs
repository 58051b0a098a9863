/*
 * Waypoints component whose waypoints and way tags come from the current inner state; both are
 * null when no state is active. GetNearestFreeWaypointWithDistance takes a level object that has a
 * RunnerComponent and picks the free waypoint that the Road singleton reports as closest along a
 * path to the runner's waypoint.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Game.LevelObject.Components.Runner.Waypoint;
using Belmera.Game.Road;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work.Waypoint
{
    public class WorkWaypointComponent : AbstractWaypointsComponent<WorkWaypointComponent, WorkWaypointComponentState, WorkWaypoint, WorkWaypointComponentEvent>
    {
        public IEnumerable<WorkWaypoint> Waypoints => CurrentState?.Waypoints;
        public override IReadOnlyCollection<string> PossibleWayTags => CurrentState?.PossibleWayTags;

        /// <summary>
        /// Returns null when this component is blocked and allowBlocked is false, when no state is
        /// current, when the runner's waypoint component is blocked (regardless of allowBlocked),
        /// or when the object has no RunnerComponent. Otherwise it returns the winning waypoint
        /// with its distance, or (null, float.MaxValue) if no waypoint qualified.
        /// </summary>
        public Tuple<WorkWaypoint, float> GetNearestFreeWaypointWithDistance(Game.LevelObject.LevelObject forLevelObject, bool allowBlocked = false)
        {
            RunnerWaypointComponent runnerWaypointComponent = forLevelObject.GetComponent<RunnerWaypointComponent>();
            if ((!allowBlocked && Blocked) || CurrentState == null || (runnerWaypointComponent != null && runnerWaypointComponent.Blocked))
            {
                return null;
            }

            float distance = float.MaxValue;
            Runner.RunnerComponent runner = forLevelObject.GetComponent<Runner.RunnerComponent>();
            if (runner == null)
            {
                return null;
            }
            IReadOnlyCollection<string> possibleTagSelection = runner.AvailableTags;
            WorkWaypoint result = null;
            foreach (WorkWaypoint availableWaypoint in CurrentState.Waypoints)
            {
                if (availableWaypoint.Occupied || !availableWaypoint.Tags.HasIntersection(possibleTagSelection))
                {
                    continue;
                }

                Stack<IWaypoint> tempPath = null;
                float tempDistance = SceneSingleton<Road.Road>.Instance.GetDistanceAndFillPath(availableWaypoint,
                    runner.Waypoint, possibleTagSelection, ref tempPath, allowBlocked);
                // Only a strictly shorter distance replaces the best so far, so ties keep the
                // earlier waypoint: distances 7, 4, 4 pick the second.
                if (tempDistance >= distance)
                {
                    continue;
                }
                distance = tempDistance;
                result = availableWaypoint;
            }
            
            return new Tuple<WorkWaypoint, float>(result, distance);
        }
    }
}
