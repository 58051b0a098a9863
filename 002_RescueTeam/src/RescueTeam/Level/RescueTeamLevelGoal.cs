/*
 * Serializable cancelable win condition that adds a description stored as a localization key,
 * which is not resolved here.
 */
using System;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using UnityEngine;

namespace RescueTeam.Level
{
    [Serializable]
    public class RescueTeamLevelGoal : CancelableLevelCondition
    {
        [LocalizationKey]
        [SerializeField] private string _description;

        public string Description => _description;
    }      
}
