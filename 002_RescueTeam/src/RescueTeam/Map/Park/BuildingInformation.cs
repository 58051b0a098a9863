/*
 * Asset describing one park building. It stores a localization key used as the name, which is also
 * the key for the profile's park entry, a coin cost and a bought flag.
 */
using Belmera.Common.Localization;
using UnityEngine;

namespace RescueTeam.Map.Park
{
    [CreateAssetMenu(menuName = "Map/Base/Building", fileName = "Building")]
    public class BuildingInformation : ScriptableObject
    {
        [SerializeField] [LocalizationKey] string _buildingName;

        [SerializeField] int _cost;

        [SerializeField] bool _isBought;

        public string BuildingName
        {
            get { return _buildingName; }
        }

        public int Cost
        {
            get { return _cost; }
        }

        /// <summary>
        /// ParkBuilding sets this from the player profile, and ParkTooltip reads it to choose the
        /// tooltip text.
        /// </summary>
        public bool IsBought
        {
            get { return _isBought; }

            set { _isBought = value; }
        }
    }
}
