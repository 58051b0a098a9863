/*
 * Displays one win-condition row: a check sprite, a text color and a localized description whose
 * %i placeholder shows the amount still needed. Assigning LevelGoal draws the row and subscribes
 * to condition and resource events. A condition event for this goal redraws the whole row, while
 * any resource change rewrites only the text of resource-count goals. Both subscriptions are
 * removed on destroy.
 */
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Level.Goals
{
    public class LevelGoalUI : MonoBehaviour
    {
        [SerializeField] private Sprite _checkUncomplete;
        [SerializeField] private Sprite _checkComplete;
        [SerializeField] private Image _checkImage;
        [SerializeField] private Text _text;
        [SerializeField] private Color _incomplete;
        [SerializeField] private Color _complite;

        private RescueTeamLevelGoal _levelGoal;
        private Animator _goalAnimator;

        /// <summary>
        /// Meant to be assigned once, since each assignment adds another pair of event listeners.
        /// </summary>
        public RescueTeamLevelGoal LevelGoal
        {
            set
            {
                _levelGoal = value;
                // The Animator is fetched here so it exists before UpdateGoal may play the taken
                // animation.
                _goalAnimator = GetComponent<Animator>();
                UpdateGoal();
                
                SceneSingleton<EventManager>.Instance.AddEventListener<LevelConditionEvent>(OnLevelGoalEvent);
                SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueEvent>(OnResourceValueEvent);
            }
        }


        private void OnResourceValueEvent(ResourceValueEvent resourceValueEvent)
        {

            // Runs on every resource change, not only for this goal's resource; goals without a
            // resource trigger return early.
            ResourceValueTrigger trigger = _levelGoal.Trigger as ResourceValueTrigger;
            if (trigger == null) return;
            var description = SceneSingleton<global::Belmera.Common.Localization.LocalizationManager>.Instance?.GetString(_levelGoal.Description);
            var resourceCount = SceneSingleton<global::Belmera.Game.Level.Level>.Instance.GetResourceCount(trigger.Resource);
            // Clamped at zero: a target of 5 shows 3 with 2 collected and 0 with 7 collected.
            var remainingCount = trigger.ResourceCount - resourceCount;
            _text.text = description.Replace("%i", Mathf.Clamp(remainingCount, 0, int.MaxValue).ToString());
        }

        private void OnDestroy()
        {
            // The null-conditional calls skip removal when no EventManager instance is available.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelConditionEvent>(OnLevelGoalEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<ResourceValueEvent>(OnResourceValueEvent);
        }

        private void OnLevelGoalEvent(LevelConditionEvent levelGoalEvent)
        {
            // Every row receives every condition event; only the row whose goal is the target
            // redraws.
            if (levelGoalEvent.Target == _levelGoal)
            {
                UpdateGoal();
            }
        }

        private void UpdateGoal()
        {
            _checkImage.sprite = _levelGoal.IsComplete ? _checkComplete : _checkUncomplete;
            _checkImage.SetNativeSize();
            
            _text.color = _levelGoal.IsComplete ? _complite : _incomplete;

            
            string description = SceneSingleton<LocalizationManager>.Instance.GetString(_levelGoal.Description);
            if (_levelGoal.IsComplete)
            {
                // Plays on every redraw while the goal is complete, not only at the moment of
                // completion.
                _goalAnimator.Play("GoalTaked");
            }
            // A null or empty localized string is written as is, without placeholder substitution.
            if (!string.IsNullOrEmpty(description))
            {
                if (_levelGoal.Trigger is ResourceValueTrigger) {
                    ResourceValueTrigger trigger = (ResourceValueTrigger) _levelGoal.Trigger;
                    var resourceCount = SceneSingleton<global::Belmera.Game.Level.Level>.Instance.GetResourceCount(trigger.Resource);
                    var remainingCount = trigger.ResourceCount - resourceCount;
                    description = description.Replace("%i", Mathf.Clamp(remainingCount, 0, int.MaxValue).ToString());
                }else{
                    // Other goal types use their own RemainingCount, which is not clamped here.
                    description = description.Replace("%i", _levelGoal.RemainingCount.ToString());
                }
            }
            _text.text = description;
        }
    }
}
