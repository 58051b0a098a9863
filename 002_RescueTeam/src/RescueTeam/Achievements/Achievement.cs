/*
 * Defines one achievement asset that counts trigger events and marks itself complete when the
 * count reaches the handler's needed count. StartListen creates a handler from the configured
 * trigger, subscribes to trigger-handler events and starts the handler. Each event aimed at that
 * handler adds one to the count and mirrors it into the active player profile. On completion the
 * profile entry is flagged, an AchievementEvent is dispatched and listening stops, which also
 * resets the in-memory count and flag.
 */
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Achievements
{
    [CreateAssetMenu(menuName = "Achievement/Achievement", fileName = "Achieve")]
    public class Achievement : ScriptableObject
    {
        public Sprite IconUnlock;
        public Sprite IconLock;

        [LocalizationKey]
        public string Name;

        [LocalizationKey]
        public string Description;

        [SerializeField]
        private BaseTrigger _acheivementTrigger;

        protected ITriggerHandler _triggerHandler;
        private bool _isComplete;

        public int NeededCount { get { return _triggerHandler.NeededCount; } }
        public bool IsComplete { get { return _isComplete; } set { _isComplete = value; } }

        private int _currentCount;
        public int CurrentCount { get { return _currentCount; } set { _currentCount = value; } }

        public virtual void StartListen()
        {
            // A non-null handler means listening is already active, so repeat calls do nothing and
            // no second subscription is added.
            if (_triggerHandler != null)
                return;

            _triggerHandler = _acheivementTrigger.GetHandler();
            SceneSingleton<EventManager>.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerEvent);
            _triggerHandler.Start();

            // Checking at once lets progress restored into CurrentCount before starting complete
            // the achievement immediately.
            CheckComplete();
        }

        public virtual void StopListen()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TriggerHandlerEvent>(OnTriggerEvent);

            if (_triggerHandler == null)
                return;

            _triggerHandler.Stop();
            _triggerHandler = null;
            _isComplete = false;
            _currentCount = 0;
        }

        protected virtual void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent)
        {
            // The listener receives events for every handler, so events aimed at other handlers
            // are ignored.
            if (_triggerHandler != triggerHandlerEvent.Target)
                return;
            _currentCount += 1;

            if (SceneSingleton<Profiles.ProfileManager>.Instance.GetActiveProfile<Profiles.PlayerProfile>().GetAchievementProfile(Name) == null)
            {
                SceneSingleton<Profiles.ProfileManager>.Instance.GetActiveProfile<Profiles.PlayerProfile>().AddAchievementProfile(Name, _currentCount, IsComplete);
            }
            else
            {
                SceneSingleton<Profiles.ProfileManager>.Instance.GetActiveProfile<Profiles.PlayerProfile>().GetAchievementProfile(Name).CurrentCount = CurrentCount;
            }
            
            switch (triggerHandlerEvent.EventSubtype)
            {
                case TriggerHandlerEventType.TriggerHandlerUpdate:
                case TriggerHandlerEventType.TriggerHandlerComplete:
                    CheckComplete();
                    break;
                default: throw new System.ArgumentOutOfRangeException();
            }
        }

        protected virtual void CheckComplete()
        {
            // For example, with NeededCount 3 the third counted event completes the achievement;
            // an achievement that is already complete returns early.
            if (_currentCount != NeededCount || _isComplete)
                return;
            
            _isComplete = true;
            SceneSingleton<Profiles.ProfileManager>.Instance.GetActiveProfile<Profiles.PlayerProfile>().GetAchievementProfile(Name).IsCompleted = _isComplete;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new AchievementEvent(AchievementEventType.Completed, this));
            // StopListen clears the handler and resets the count and flag in memory, while the
            // profile keeps the completed state.
            StopListen();
        }
    }
}
