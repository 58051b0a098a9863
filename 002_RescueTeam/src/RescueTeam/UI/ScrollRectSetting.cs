using RescueTeam.Profiles;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belmera.Utils.Singleton;

namespace RescueTeam.UI
{
    /// <summary>
    /// Скролл в ScrollView по умолчанию устанавливается в зависимости от положения активного профиля игрока
    /// в списке профилей, если профиль активный, в ScrollView,
    /// или в По умолчанию - в начало списка профилей - если профиля игрока не существует, но он создаётся впервые
    /// </summary>
    public class ScrollRectSetting : MonoBehaviour
    {
        /// <summary>
        /// With no active profile the scroll position is left as it is.
        /// </summary>
        private void OnEnable()
        {
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>() == null)
                return;

            List<string> profileNames = SceneSingleton<ProfileManager>.Instance.GetProfileNames();
            PlayerProfile activeProfile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>();
            // One-based position; a name not in the list gives 0.
            int activeProfilePosition = profileNames.IndexOf(activeProfile.PlayerName) + 1;

            // The first profile shows the top of the list.
            if (activeProfilePosition == 1)
            {
                GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
                return;
            }
            // A value of 1 is the top. With 5 profiles and the active one at position 3, the value
            // is 1 - 3/5 = 0.4. A name that is not found gives 1, the top.
            GetComponent<ScrollRect>().verticalNormalizedPosition = 1 - (float)activeProfilePosition / (float)profileNames.Count;
        }
    }
}
