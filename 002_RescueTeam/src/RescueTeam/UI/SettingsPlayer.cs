using RescueTeam.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.UI
{
    /// <summary>
    /// Слайдеры в инвентаре, имеющие положение при открытии 
    /// соответствующее положению, сохранённому в профиле игрока.
    /// </summary>
    public class SettingsPlayer : MonoBehaviour
    {
        [SerializeField]
        private Slider _soundSlider;
        [SerializeField]
        private Slider _musicSlider;

        /// <summary>
        /// Needs an active profile; with none, the profile access throws.
        /// </summary>
        private void OnEnable()
        {
            _musicSlider.value = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().MusicVolume;

            _soundSlider.value = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SoundVolume;
        }
    }
}
