/*
 * Makes Escape close a window through AnimationWindow, except when CountWindow is exactly 1, when
 * there is no active profile name, or when the player is flagged corrupted.
 */
using RescueTeam.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.UI
{
    public class HandlerEscape : MonoBehaviour
    {
        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape))
                return;
            
            if (SceneSingleton<AnimationWindow>.Instance.CountWindow == 1)
                return;

            if (SceneSingleton<ProfileManager>.Instance.ActiveProfileName == null || SceneSingleton<ProfileManager>.Instance.PlayerCorrupted)
                return;
            
            SceneSingleton<AnimationWindow>.Instance.CloseWindow();
        }
    }
}
