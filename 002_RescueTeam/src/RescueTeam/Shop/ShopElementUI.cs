/*
 * One shop row. SetElement fills the localized name and description, the cost and the image from
 * an item asset. SetButton then shows either the purchase button or the purchased mark, depending
 * on whether the profile has a shop entry for the item's name key. A click charges the cost
 * through ShopController, records the name key in the profile and refreshes the row.
 * ShopController calls CheckInteractable after every balance change.
 */
using RescueTeam.Profiles;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Shop
{
    public class ShopElementUI : MonoBehaviour
    {
        [SerializeField] private Text _elementName;
        [SerializeField] private Text _costText;
        [SerializeField] private Text _description;
        [SerializeField] private Image _elementImage;
        [SerializeField] private Button _purchaseButton;
        [SerializeField] private Image _purchasedImage;
        private ShopElement _shopElement;
        private int _cost;

        private void Awake()
        {
            _purchaseButton.onClick.AddListener(BuyItem);
        }

        public void SetElement(ShopElement shopElement)
        {
            _elementName.text = LocalizationManager.Instance.GetString(shopElement.NameKey);
            _description.text = LocalizationManager.Instance.GetString(shopElement.Descriptionkey);
            _cost = shopElement.Cost;
            _costText.text = shopElement.Cost.ToString();
            _elementImage.sprite = shopElement.ElementImage;
            // Resizes the image to the sprite's own pixel size.
            _elementImage.SetNativeSize();
            _shopElement = shopElement;
            
            SetButton();
        }

        public void CheckInteractable(int totalStarCount)
        {
            // Only ever turns the button off; SetButton is what turns it on for an item that has
            // not been bought.
            if (totalStarCount < _cost)
            {
                _purchaseButton.interactable = false;
            }
        }

        private void SetButton()
        {
            var purchased = ProfileManager.Instance.GetActiveProfile<PlayerProfile>()
                               .GetShopProfile(_shopElement.NameKey) != null;

            _purchasedImage.gameObject.SetActive(purchased);
            _purchaseButton.gameObject.SetActive(!purchased);
            _purchaseButton.interactable = !purchased;
        }

        private void BuyItem()
        {
            // The balance is charged first, then the name key is stored, so SetButton finds the
            // entry and hides the button, and the item cannot be bought twice.
            SceneSingleton<ShopController>.Instance.BuyItem(_shopElement.Cost);
            _shopElement.IsBought = true;
            ProfileManager.Instance.GetActiveProfile<PlayerProfile>().AddShopProfile(_shopElement.NameKey);
            SetButton();
        }
    }
}
