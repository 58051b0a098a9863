/*
 * Scene singleton for the park screen. Init caches the active profile, shows the coin count and
 * progress, and initialises each building in the list. BuyBulding is called by a building's
 * button. It subtracts the cost, records the building in the profile, and then refreshes the
 * counters and every building.
 */
using System.Collections.Generic;
using RescueTeam.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Map.Park
{
    public class ParkController : SceneSingleton<ParkController>
    {
        [SerializeField] List<ParkBuilding> _buildings;

        [SerializeField] Text _countOfCoins;

        [SerializeField] Slider _progressBar;

        [SerializeField] Text _buildingsCountText;

        PlayerProfile _currentProfile;

        protected override void Init()
        {
            _currentProfile = ProfileManager.Instance.GetActiveProfile<PlayerProfile>();

            _countOfCoins.text = _currentProfile.GetCurrentCoins().ToString();

            UpdateProgressBar();

            foreach (var building in _buildings)
            {
                building.SetInformation();
            }
        }

        public void BuyBulding(int cost, string buildingName)
        {
            int coins = _currentProfile.GetCurrentCoins();

            // Affordability is enforced only by ParkBuilding's button state, and the cost is
            // subtracted here as given.
            _currentProfile.SetCurrentCoins(coins - cost);

            _countOfCoins.text = _currentProfile.GetCurrentCoins().ToString();

            _currentProfile.AddParkProfile(buildingName);

            UpdateProgressBar();

            UpdateBuildingInformation();
        }

        private void UpdateProgressBar()
        {
            int count = ProfileManager.Instance.GetActiveProfile<PlayerProfile>().GetCurrentcountParkProfile();

            _progressBar.value = count;

            // The slider takes the raw count, and the text puts it over a fixed 9, so a count of 4
            // shows as "4/9".
            _buildingsCountText.text = string.Format("{0}/9", count);
        }

        private void UpdateBuildingInformation()
        {
            foreach (var building in _buildings)
            {
                building.UpdateInformation();
            }
        }
    }
}
