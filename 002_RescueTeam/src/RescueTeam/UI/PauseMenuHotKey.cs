/*
 * Opens the pause menu through AnimationWindow on Escape; each time it is enabled, it first clears
 * the level's Paused and IgnoreMouse flags.
 */
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.UI
{
    public class PauseMenuHotKey : MonoBehaviour
    {
        [SerializeField] private GameObject _pauseMenu;
        
        private void OnEnable()
        {
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = false;
            SceneSingleton<Belmera.Game.Level.Level>.Instance.Paused = false;
        }

        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape))
                return;
              
            // Checked every frame, so each Escape press asks AnimationWindow to open the menu
            // again.
            SceneSingleton<AnimationWindow>.Instance.Open(_pauseMenu);
        }
    }
}
