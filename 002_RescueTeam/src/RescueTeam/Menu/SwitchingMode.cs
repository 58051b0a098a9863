/*
 * Shows the game mode stored on the active player profile, lets the player step through the three
 * modes in a cycle, and shows a localized tooltip for the current mode. Start only reads the mode.
 * NextMode and PreviousMode pick a step that wraps at either end and pass it to SwitchMode.
 * SwitchMode writes the new mode back to the profile, reloads achievements, refreshes the tooltip,
 * and locks or unlocks the bonus button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RescueTeam.Achievements;
using RescueTeam.Profiles;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;

/// <summary>
/// Pairs a mode with the locale key of its tooltip text, set in the Inspector.
/// </summary>
[System.Serializable]
public class TooltipMode
{
    [SerializeField] private ModeType _modeType;
    [SerializeField] private string _localeKey;
    public ModeType ModeType => _modeType;

    public string LocaleKey => _localeKey;
}

namespace RescueTeam.Menu
{
    public class SwitchingMode : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Text _modeName;
        [SerializeField] private GameObject _tooltipGameObject;
        [SerializeField] private Text _tooltipText;
        [SerializeField] private List<TooltipMode> _tooltipModes;
        [SerializeField] private Image _lockIcon;
        [SerializeField] private Button _bonus;


        /// <summary>
        /// Locale keys indexed by the integer value of the profile's ModeType; Start and SwitchMode
        /// both look names up by that index.
        /// </summary>
        string[] modes = new string[]
            {
                "[StartMulti]",
                "[StartNormal]",
                "[StartRelax]"
            };

        private void Start()
        {
            var profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>();
            // With no active profile the label falls back to the first key, and the method stops
            // before it reads the mode.
            if (profile == null)
            {
                _modeName.text = SceneSingleton<LocalizationManager>.Instance.GetString(modes[0]);
                return;
            }
            _modeName.text = SceneSingleton<LocalizationManager>.Instance.GetString(modes[(int)SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Mode]);
        }

        public void NextMode()
        {
            // Relax takes -2 and every other mode +1. Since the result must stay within 0..2,
            // Relax is 2 and the cycle runs 2 -> 0 -> 1 -> 2.
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Mode == ModeType.Relax) SwitchMode(-2);
            else SwitchMode(1);
        }

        public void PreviousMode()
        {
            // Mirror of NextMode: Multiplayer is 0 and takes +2, so the cycle runs 0 -> 2 -> 1 ->
            // 0.
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Mode == ModeType.Multiplayer) SwitchMode(2);
            else SwitchMode(-1);
        }

        /// <summary>
        /// Step is relative; the callers pick it so the result stays within 0..2.
        /// </summary>
        private void SwitchMode(int step)
        {
            // The bonus button is locked at the start of every switch and unlocked only at the
            // end, when the level-result check passes.
            _lockIcon.gameObject.SetActive(true);
            _bonus.interactable = false;
            int mode = (int)SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Mode + step;
            var modeNameKey = modes[mode];
            _modeName.text = SceneSingleton<LocalizationManager>.Instance.GetString(modeNameKey);
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Mode = (ModeType)mode;

            // Runs after the profile's mode is written, so any read of the mode during the reload
            // sees the new value.
            SceneSingleton<AchievementController>.Instance.LoadAchievements();

            // Activates the tooltip for the new mode, replacing the text shown for the old one.
            UpdateTooltip((ModeType)mode);

            // Unlocks only when the current level-result list has exactly 50 entries. A null list
            // makes the ?. expression null, which is not 50, so the lock stays.
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetCurrentLevelResult()?.Count != 50) return;
            _lockIcon.gameObject.SetActive(false);
            _bonus.interactable = true;

        }

        /// <summary>
        /// Opens the tooltip whose ModeType matches the active mode. With no match nothing opens;
        /// with several matches, the last one's text is what remains.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            foreach (TooltipMode tooltipMode in _tooltipModes)
            {
                if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Mode == tooltipMode.ModeType)
                {
                    OpenTooltip(tooltipMode.LocaleKey);
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            CloseTooltip();
        }

        private void OpenTooltip(string localeKey)
        {
            _tooltipGameObject.SetActive(true);
            _tooltipText.text = SceneSingleton<LocalizationManager>.Instance.GetString(localeKey);

        }

        /// <summary>
        /// Same lookup as OnPointerEnter, but it matches the mode passed in.
        /// </summary>
        private void UpdateTooltip(ModeType modeType)
        {
            foreach (TooltipMode tooltipMode in _tooltipModes)
            {
                if (tooltipMode.ModeType == modeType)
                {
                    OpenTooltip(tooltipMode.LocaleKey);
                }
            }
        }

        private void CloseTooltip()
        {
            _tooltipGameObject.SetActive(false);
        }
    }
}
