/*
 * Plays feedback sounds for game events: backpack resources moved to the level, a bonus activated,
 * a level completed or failed, and an achievement completed. Awake subscribes each handler to the
 * event manager and OnDestroy removes the same four. Each handler filters on its event's subtype
 * and ignores all the others.
 */
using RescueTeam.Achievements;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.BonusActivator;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using UnityEngine;

namespace RescueTeam.Sounds
{
    public class SoundsUI : MonoBehaviour
    {
        public AudioData _backpackAudio;
        public AudioData _bonusAudio;
        public AudioData _levelFailed;
        public AudioData _achieveDone;
        public List<AudioData> _levelDone;

        private void Awake()
        {
            // The additions assume an event manager exists when this object wakes, whereas the
            // removals below tolerate its absence.
            SceneSingleton<EventManager>.Instance.AddEventListener<RunnerBackpackEvent>(OnRunnerBackpack);
            SceneSingleton<EventManager>.Instance.AddEventListener<BonusActivatorComponentEvent>(OnBonusEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<AchievementEvent>(OnAchievementEvent);
        }

        private void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<RunnerBackpackEvent>(OnRunnerBackpack);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<BonusActivatorComponentEvent>(OnBonusEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<AchievementEvent>(OnAchievementEvent);
        }

        /// <summary>
        /// Reacts only to completed achievements; every other achievement subtype is ignored.
        /// </summary>
        private void OnAchievementEvent(AchievementEvent baseEvent)
        {
            if (baseEvent.EventSubtype != AchievementEventType.Completed) return;
            SceneSingleton<AudioManager>.Instance?.PlaySound(_achieveDone);
        }

        private void OnRunnerBackpack(RunnerBackpackEvent baseEvent)
        {
            if (baseEvent.EventSubtype != RunnerBackpackEventType.ResourcesMovedToTheLevel) return;
            SceneSingleton<AudioManager>.Instance?.PlaySound(_backpackAudio);
        }

        private void OnLevelEvent(LevelEvent baseEvent)
        {
            // Level subtypes other than complete and failed fall through the switch without a
            // sound.
            switch (baseEvent.EventSubtype)
            {
                case LevelEventType.LevelComplete:
                    // Asks the audio manager to play each clip in _levelDone in list order within
                    // this one event; an empty list plays nothing.
                    foreach (var levelDone in _levelDone)
                    {
                        SceneSingleton<AudioManager>.Instance?.PlaySound(levelDone);
                    }
                    break;

                case LevelEventType.LevelFailed:
                    SceneSingleton<AudioManager>.Instance?.PlaySound(_levelFailed);
                    break;
            }
        }

        private void OnBonusEvent(BonusActivatorComponentEvent baseEvent)
        {
            if (baseEvent.EventSubtype != BonusActivatorComponentEventType.BonusActivated) return;
            SceneSingleton<AudioManager>.Instance?.PlaySound(_bonusAudio);
        }
    }
}
