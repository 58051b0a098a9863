using System.Collections.Generic;
using System.Linq;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.Level
{
    /// <summary>
    /// Level settings asset: the conditions to win and lose and the resources the level starts with.
    /// </summary>
    public abstract class LevelConfig : ScriptableObject
    {
        [SerializeField] private List<LimitedResourceValue> _onLevelResources;

        public List<LimitedResourceValue> OnLevelResources => _onLevelResources;

        public abstract IEnumerable<LevelCondition> WinConditions { get; }
        public abstract IEnumerable<LevelCondition> LooseConditions { get; }
        public abstract IEnumerable<LevelCondition> Dialogs { get; }
        public abstract IEnumerable<LevelCondition> Tutorials { get; }

        /// <summary>
        /// When true, each resource count is capped by its limit.
        /// </summary>
        public virtual bool ResourcesAreLimited => true;

        public virtual IEnumerable<string> CheatResourcesNames => Enumerable.Empty<string>();
    }
}
