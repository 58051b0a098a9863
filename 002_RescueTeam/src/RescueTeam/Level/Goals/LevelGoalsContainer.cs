/*
 * On Awake, builds one LevelGoalUI row inside the container for each win condition of the scene's
 * level, in config order.
 */
using Belmera.Game.Level;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Level.Goals
{
    public class LevelGoalsContainer : MonoBehaviour
    {
        [SerializeField] private GameObject _levelGoal;
        [SerializeField] private RectTransform _container;
        
        private CachablePrefab _levelGoalCachable;

        private void Awake()
        {
            _levelGoalCachable = _levelGoal.GetComponent<CachablePrefab>();
            
            var goals = SceneSingleton<global::Belmera.Game.Level.Level>.Instance.LevelConfig.WinConditions;
            foreach (LevelCondition conditionGoal in goals)
            {
                // Hard cast: every win condition must be a RescueTeamLevelGoal, or this throws
                // InvalidCastException.
                var levelGoal = (RescueTeamLevelGoal) conditionGoal;
                LevelGoalUI goalView = Instantiate(_levelGoal).GetComponent<LevelGoalUI>();
                // With worldPositionStays false, the row takes the container's layout instead of
                // keeping its world position.
                goalView.transform.SetParent(_container, false);      
                // Assigning the goal last draws the row and subscribes it to events.
                goalView.LevelGoal = levelGoal;      
            }
        }
    }
}
