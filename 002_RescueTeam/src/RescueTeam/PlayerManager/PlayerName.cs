/*
 * Greets the active player. On each enable it takes the localized greeting and replaces %s with
 * the profile's name, and does nothing when no profile is active.
 */
using UnityEngine;
using UnityEngine.UI;
using RescueTeam.Profiles;
using Belmera.Utils.Singleton;
using Belmera.Common.Localization;
using System;

namespace RescueTeam.PlayerManager
{
    public class PlayerName : MonoBehaviour
    {

        private void OnEnable()
        {
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>() == null) return;

            string name = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().PlayerName;
            string text = SceneSingleton<LocalizationManager>.Instance.GetString("[HelloPlayer]");
            GetComponent<Text>().text = text.Replace("%s", name);
        }
    }
}
