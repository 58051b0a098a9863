/*
 * Drives the UI for one park building: its sprite, a buy button and a hover tooltip.
 * ParkController calls SetInformation once for each building. That call caches the profile and the
 * Image and registers the click handler, all of which UpdateInformation relies on later. A
 * building counts as bought when the profile holds a park entry under its name key. A click hands
 * the purchase to ParkController, which then refreshes every building.
 */
using RescueTeam.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RescueTeam.Map.Park
{
    public class ParkBuilding : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] BuildingInformation _buildingInformation;

        [SerializeField] Button _buyButton;

        [SerializeField] Sprite _constructionPlaceSprite;

        [SerializeField] Sprite _buildingSprite;

        Image _buildingImage;

        PlayerProfile _playerProfile;

        public void OnPointerEnter(PointerEventData eventData)
        {
            SceneSingleton<ParkTooltip>.Instance.OpenTooltip(_buildingInformation, transform.position);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SceneSingleton<ParkTooltip>.Instance.CloseTooltip();
        }

        public void SetInformation()
        {
            _playerProfile = ProfileManager.Instance.GetActiveProfile<PlayerProfile>();

            // A building is bought exactly when the profile has a park entry under this name key.
            var IsBought = _playerProfile.GetParkProfile(_buildingInformation.BuildingName) != null;

            _buildingInformation.IsBought = IsBought;

            _buildingImage = GetComponent<Image>();

            _buildingImage.sprite = IsBought ? _buildingSprite : _constructionPlaceSprite;

            _buildingImage.SetNativeSize();

            _buyButton.gameObject.SetActive(!IsBought);

            // The click handler is added only here, so repeated UpdateInformation calls do not
            // stack handlers.
            _buyButton.onClick.AddListener(BuyBuilding);

            _buyButton.interactable = GetBuyButtonAvailable();
        }

        /// <summary>
        /// Needs SetInformation to have run first, because _playerProfile and _buildingImage are
        /// only assigned there.
        /// </summary>
        public void UpdateInformation()
        {
            var IsBought = _playerProfile.GetParkProfile(_buildingInformation.BuildingName) != null;

            _buildingInformation.IsBought = IsBought;

            _buyButton.gameObject.SetActive(!IsBought);

            _buyButton.interactable = GetBuyButtonAvailable();

            _buildingImage.sprite = IsBought ? _buildingSprite : _constructionPlaceSprite;

            _buildingImage.SetNativeSize();
        }

        public bool GetBuyButtonAvailable()
        {
            // For example, 100 coins against a cost of 120 gives false, so the button stays
            // visible but cannot be clicked.
            return _playerProfile.GetCurrentCoins() >= _buildingInformation.Cost ? true : false;
        }

        /// <summary>
        /// ParkController deducts the coins, records the entry and refreshes all buildings, this
        /// one included, before UpdateInformation runs again here.
        /// </summary>
        void BuyBuilding()
        {
            SceneSingleton<ParkController>.Instance.BuyBulding(_buildingInformation.Cost, _buildingInformation.BuildingName);

            GetBuyButtonAvailable();

            UpdateInformation();
        }
    }
}
