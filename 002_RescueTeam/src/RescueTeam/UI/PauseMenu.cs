/*
 * Pauses the level and makes it ignore the mouse while the menu is enabled. It listens for
 * LevelComplete only while enabled and sets both flags again when that event arrives.
 */
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.UI
{
    public class PauseMenu : MonoBehaviour
    {
        void OnEnable()
        {
            Belmera.Game.Level.Level.Instance.IgnoreMouse = true;
            Belmera.Game.Level.Level.Instance.Paused = true;
            // The listener is added on enable and removed on disable, so only a shown menu hears
            // level events.
            EventManager.Instance.AddEventListener<LevelEvent>(OnLevelEvent);

        }

        private void OnDisable()
        {
            EventManager.Instance.RemoveEventListener<LevelEvent>(OnLevelEvent);
        }

        void OnLevelEvent(LevelEvent levelEvent)
        {
            if (levelEvent.EventSubtype != LevelEventType.LevelComplete)
                return;

            Belmera.Game.Level.Level.Instance.IgnoreMouse = true;
            Belmera.Game.Level.Level.Instance.Paused = true;
        }
    }
}
