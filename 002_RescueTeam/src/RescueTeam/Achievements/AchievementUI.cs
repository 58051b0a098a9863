/*
 * Fills one achievement row with its sprite and localized name, plus its localized description
 * when a description key is given.
 */
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Achievements
{

    public class AchievementUI : MonoBehaviour
    {

        [SerializeField]
        private Image _achievementSprite;
        [SerializeField]
        private Text _achievementName;
        [SerializeField]
        private Text _achievementDescription;

        public void ShowAchievement(Sprite sprite, string name, string description = null)
        {
            _achievementSprite.sprite = sprite;
            _achievementName.text = SceneSingleton<LocalizationManager>.Instance.GetString(name);
            // A null description leaves the current description text unchanged.
            if(description != null)
                _achievementDescription.text = SceneSingleton<LocalizationManager>.Instance.GetString(description);
        }
    }
}
