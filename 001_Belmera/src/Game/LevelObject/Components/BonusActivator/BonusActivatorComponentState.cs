/*
 * Serialized per-state data: the bonuses, set in the inspector, that the component activates,
 * exposed as a read-only enumerable.
 */
using System.Collections.Generic;
using Belmera.Game.Bonuses;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.BonusActivator
{
    [System.Serializable]
    public class BonusActivatorComponentState : BaseComponentState<BonusActivatorComponentStateType>
    {
        [SerializeField]
        private List<Bonus> _bonuses;

        public IEnumerable<Bonus> Bonuses => _bonuses;
    }
}
