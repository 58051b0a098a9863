/*
 * Read-only view of a waypoints component: the tags of possible ways, its base tags, and whether
 * it is blocked.
 */
using System.Collections.Generic;
using Belmera.Utils.Tags;

namespace Belmera.Game.LevelObject.Components.Common.Waypoints
{
    public interface IAbstractWaypointsComponent
    {
        IReadOnlyCollection<string> PossibleWayTags { get; }
        ITagCollection BaseTags { get; }

        bool Blocked { get; }
    }
}
