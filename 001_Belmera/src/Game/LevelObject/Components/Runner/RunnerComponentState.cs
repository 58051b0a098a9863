/*
 * Serializable settings for one runner state. Each speed parameter pairs a speed with a tag set.
 * The state's AvailableTags is the union of these sets and is the tag filter RunnerComponent
 * passes to road searches, while GetSpeedForTags picks the speed toward the next waypoint.
 * RunnerComponent reads the target tags and the blocker flag when choosing targets, and the
 * backpack flag on arrival.
 */
using System;
using System.Collections.Generic;
using Belmera.Utils.Tags;
using UnityEngine;
using UnityEngine.Serialization;

namespace Belmera.Game.LevelObject.Components.Runner
{
    [Serializable]
    public class RunnerComponentStateSpeedParameter
    {
        [SerializeField]
        private float _speed;

        [SerializeField, CoreTag]
        private TagCollection _tags;

        public float Speed => _speed;
        public TagCollection Tags => _tags;
    }
    
    [Serializable]
    public class RunnerComponentState : BaseComponentState<RunnerStateType>
    {
        #region Inspector fields

        [SerializeField,CoreTag]
        private TagCollection _targetWaypointTags;

        [SerializeField]
        private List<RunnerComponentStateSpeedParameter> _speedParameters;

        /// <summary>
        /// When set, arrival moves the runner's backpack into level resources.
        /// </summary>
        [SerializeField]
        private bool _clearBackpackOnArrival;

        [SerializeField]
        private bool _runToBlocker;

        #endregion

        #region Public

        private HashSet<string> _availableTags;

        public bool ClearBackpackOnArrival => _clearBackpackOnArrival;
        public bool RunToBlocker => _runToBlocker;

        /// <summary>
        /// The first entry in list order whose tags intersect wins. With entries {road}:2 then
        /// {road, grass}:1, a road point gets 2. It returns 0 when nothing matches.
        /// </summary>
        public float GetSpeedForTags(ITagCollection tagCollection)
        {
            foreach (var speedParameter in _speedParameters)
            {
                if (speedParameter.Tags.HasIntersection(tagCollection))
                {
                    return speedParameter.Speed;
                }
            }
            return 0f;
        }
        public ITagCollection TargetWaypointTags => _targetWaypointTags;

        /// <summary>
        /// Built on first read and kept, so later edits to the speed list are not reflected.
        /// </summary>
        public IReadOnlyCollection<string> AvailableTags
        {
            get
            {
                if (_availableTags != null)
                {
                    return _availableTags;
                }
                _availableTags = new HashSet<string>();
                foreach (var speedParameter in _speedParameters)
                {
                    _availableTags.UnionWith(speedParameter.Tags);
                }
                return _availableTags;
            }
        }

        #endregion
    }
}
