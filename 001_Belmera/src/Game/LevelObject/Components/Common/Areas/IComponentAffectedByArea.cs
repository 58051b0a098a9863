/*
 * Component that areas act on, with a single point, AffectedPoint, as its only member.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Areas
{
    public interface IComponentAffectedByArea
    {
        Vector3 AffectedPoint { get; }
    }
}
