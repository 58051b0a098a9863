/*
 * Serialized state holding the resource limit modifiers. Each entry's resource and count are
 * applied to the level's limits when the state activates.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.LevelResourceLimitModifier
{
    [Serializable]
    public class LevelResourceLimitModifierComponentState : BaseComponentState<LevelResourceLimitModifierComponentStateType>
    {
        public IEnumerable<ResourceValue> ResourceLimitsModifiers { get { return _resourceLimitsModifiers; } }
        
        [SerializeField]
        private List<ResourceValue> _resourceLimitsModifiers;
        
    }
}
