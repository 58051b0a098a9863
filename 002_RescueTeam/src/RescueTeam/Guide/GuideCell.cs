/*
 * Button cell for one guide that shows the localized level name and preview image. It is locked
 * with an icon unless the active profile's results reach that level. Clicking asks GuideUI to open
 * the guide. OnDisable restores the unlocked state, so each enable re-evaluates the lock from
 * scratch.
 */
using System;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;
using ProfileManager = RescueTeam.Profiles.ProfileManager;
using PlayerProfile = RescueTeam.Profiles.PlayerProfile;

namespace RescueTeam.Guide
{
	public class GuideCell : MonoBehaviour
	{
		[SerializeField] private Text _levelName;
		[SerializeField] private Image _lockIcon;

		public Guide GuideInfo { get; set; }

		/// <summary>
		/// Adds the click listener on every enable; OnDisable removes it, so a click loads the guide once.
		/// </summary>
		private void OnEnable()
		{
			GetComponent<Button>().onClick.AddListener(LoadGuide);
			SetGuideCell();
		}

		private void OnDisable()
		{
			GetComponent<Button>().onClick.RemoveListener(LoadGuide);
			GetComponent<Button>().interactable = true;
			_lockIcon.gameObject.SetActive(false);
		}

		private void LoadGuide()
		{
			SceneSingleton<GuideUI>.Instance.SetGuide(GuideInfo);
		}
		
		public void SetGuideCell()
		{
			string stringLevelName = SceneSingleton<LocalizationManager>.Instance.GetString("LevelName");
			// The localized template's "%i" placeholder takes the level number.
			stringLevelName = stringLevelName.Replace("%i", GuideInfo.LevelNumber.ToString());
			_levelName.text = stringLevelName;

			GetComponent<Image>().sprite = GuideInfo.PreviewImage;

			if (GuideInfo.LevelPrefix == "Collector")
			{
				// Unlocked when the number of stored collector results is at least the level
				// number, so 3 results unlock levels up to 3. A null result list makes the
				// comparison false, and the cell locks.
				if(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetCurrentLevelCollectorResult()?.Count >= GuideInfo.LevelNumber)
				{
					return;
				}
			}
			else
			{
				// Same rule against the regular level results, applied to every prefix other than
				// "Collector".
				if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetCurrentLevelResult()?.Count >= GuideInfo.LevelNumber)
				{
					return;
				}
			}

			GetComponent<Button>().interactable = false;
			_lockIcon.gameObject.SetActive(true);
		}
	}
}
