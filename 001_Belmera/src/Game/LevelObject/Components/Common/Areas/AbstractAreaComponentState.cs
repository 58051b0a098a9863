/*
 * Serialized state shared by area components: the tags that select which level objects are
 * tracked, and the circular areas, in owner-local coordinates, that define inside.
 */
using System.Collections.Generic;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Areas
{
    public abstract class AbstractAreaComponentState : BaseComponentState<AbstractAreaComponentStateType>
    {
        [SerializeField]
        private TagCollection _affectedObjectsTags;
        [SerializeField]
        private List<Area> _areas;

        public TagCollection AffectedObjectsTags => _affectedObjectsTags;
        public IEnumerable<Area> Areas => _areas;
    }
}
