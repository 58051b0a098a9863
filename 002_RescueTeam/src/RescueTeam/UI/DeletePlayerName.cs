/*
 * Fills the delete-confirmation text each time it is enabled, putting the current player name into
 * the localized template.
 */
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.UI
{
    public class DeletePlayerName : MonoBehaviour
    {
        private void OnEnable()
        {
            string namePlayer = SceneSingleton<PlayerManager.PlayerManager>.Instance.CurrentNamePlayer;
             
            string LocalizationTextWithOutValue =
                SceneSingleton<LocalizationManager>.Instance.GetString("ConfirmDeletePlayer");
            
            // Every %s is replaced, so a template "Delete %s?" with the name Player1 becomes
            // "Delete Player1?".
            GetComponent<Text>().text = LocalizationTextWithOutValue.Replace("%s", namePlayer);
        }
    }
}
