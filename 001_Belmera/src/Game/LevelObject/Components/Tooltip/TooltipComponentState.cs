/*
 * Serializable settings for one tooltip state: a tag collection and a localization key for the
 * tooltip text, both exposed read-only.
 */
using System;
using Belmera.Common.Localization;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Tooltip
{
    [Serializable]
    public class TooltipComponentState : BaseComponentState<TooltipComponentStateType>
    {
        
        #region Inspector fields

        [SerializeField, CoreTag]
        private TagCollection _tags;

        [SerializeField, LocalizationKey]
        private string _tooltipText;

        #endregion
        
        #region Public

        public TagCollection Tags => _tags;
        public string TooltipText => _tooltipText;

        #endregion
    }
}
