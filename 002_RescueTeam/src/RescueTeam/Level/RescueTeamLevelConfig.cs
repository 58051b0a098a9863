/*
 * Level configuration asset, created from the RescueTeam/LevelConfig menu, that feeds the base
 * LevelConfig this game's win, loose, dialog and tutorial condition lists. It also stores three
 * star-time thresholds, opening and closing dialog phrases, and tutorials. It reports resources as
 * unlimited and offers a fixed list of five resource names for cheats.
 */
using System.Collections.Generic;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using UnityEngine;
using Belmera.Game.TaskManagement;

namespace RescueTeam.Level
{
    [CreateAssetMenu(menuName = "RescueTeam/LevelConfig")]
    public class RescueTeamLevelConfig : LevelConfig
    {
        #region Stars conditions

        /// <summary>
        /// Stored and exposed as raw integers; this class never compares them to a time or turns
        /// them into a star count.
        /// </summary>
        [SerializeField] private int _threeStarTime;
        [SerializeField] private int _twoStarTime;
        [SerializeField] private int _oneStarTime;

        #endregion

        [SerializeField] private List<RescueTeamLevelGoal> _winConditions;
        [SerializeField] private List<LevelCondition> _looseConditions;
        /// <summary>
        /// Serialized but hidden in the Inspector, so these lists keep whatever the asset already
        /// holds and cannot be edited there; they back Dialogs and Tutorials.
        /// </summary>
        [SerializeField, HideInInspector] private List<LevelCondition> _dialogs;
        [SerializeField, HideInInspector] private List<LevelCondition> _tutorials;
        [SerializeField] private List<Tutorial.LevelTutorial> _tutorial;
        [SerializeField] private List<Dialog.DialogPhrase> _dialog;
        [SerializeField] private List<Dialog.DialogPhrase> _endDialog;

        public List<Dialog.DialogPhrase> DialogEnd => _endDialog;

        public List<Tutorial.LevelTutorial> Tutorial => _tutorial;

        public List<Dialog.DialogPhrase> Dialog => _dialog;

        /// <summary>
        /// Static, so every config asset shares this one array.
        /// </summary>
        private static readonly string[] _cheatResources =
        {
            "Bones",
            "Food",
            "Fuel",
            "Money",
            "Wood"
        };

        #region Stars Count

        public int ThreeStarTime => _threeStarTime;
        public int TwoStarTime => _twoStarTime;
        public int OneStarTime => _oneStarTime;

        #endregion

        /// <summary>
        /// The goal list is returned as is; this compiles because IEnumerable is covariant and
        /// RescueTeamLevelGoal is a LevelCondition through CancelableLevelCondition.
        /// </summary>
        public override IEnumerable<LevelCondition> WinConditions => _winConditions;
        public override IEnumerable<LevelCondition> LooseConditions => _looseConditions;
        public override IEnumerable<LevelCondition> Dialogs => _dialogs;
        public override IEnumerable<LevelCondition> Tutorials => _tutorials;
        public override bool ResourcesAreLimited => false;
        public override IEnumerable<string> CheatResourcesNames => _cheatResources;
    }
}
