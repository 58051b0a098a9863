/*
 * Builds the shop from five configured lists of item assets, one list per window transform,
 * creating one ShopElementUI for each asset. It keeps the star balance read from the active
 * profile. BuyItem subtracts a cost, writes the balance back to the profile, updates the text and
 * re-checks every element's button. In Init, the list has to exist before CreateShopWindow fills
 * it, and the elements have to exist before the interactable check runs.
 */
using System.Collections.Generic;
using RescueTeam.Profiles;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Shop
{
    public class ShopController : SceneSingleton<ShopController>
    {
        [SerializeField] private GameObject _shopElementPrefab;
        [SerializeField] private Text _starText;
        
        [SerializeField] private Transform _shopWindow1;
        [SerializeField] private Transform _shopWindow2;
        [SerializeField] private Transform _shopWindow3;
        [SerializeField] private Transform _shopWindow4;
        [SerializeField] private Transform _shopWindow5;
        
        [SerializeField] private List<ShopElement> _shopElements1;
        [SerializeField] private List<ShopElement> _shopElements2;
        [SerializeField] private List<ShopElement> _shopElements3;
        [SerializeField] private List<ShopElement> _shopElements4;
        [SerializeField] private List<ShopElement> _shopElements5;
        private int _starCount;
        private List<ShopElementUI> _shopElements;
        protected override void Init()
        {
            _shopElements = new List<ShopElementUI>();
            CreateShopWindow();
            _starCount = ProfileManager.Instance.GetActiveProfile<PlayerProfile>().GetCurrentStar();
            _starText.text = _starCount.ToString();
            CheckShopElementsInteractable();
        }

        public void BuyItem(int itemCost)
        {
            // The cost is subtracted as given; for example, 10 stars minus a cost of 4 leaves 6,
            // and the check below then disables items costing 7 or more.
            _starCount -= itemCost;
            ProfileManager.Instance.GetActiveProfile<PlayerProfile>().SetCurrentStar(_starCount);
            
            _starText.text = _starCount.ToString();
            CheckShopElementsInteractable();
        }

        private void CheckShopElementsInteractable()
        {
            foreach (var shopElement in _shopElements)
            {
                shopElement.CheckInteractable(_starCount);
            }
        }
        
        private void CreateShopWindow()
        {
            SetShopElement(_shopElements1, _shopWindow1);
            SetShopElement(_shopElements2, _shopWindow2);
            SetShopElement(_shopElements3, _shopWindow3);
            SetShopElement(_shopElements4, _shopWindow4);
            SetShopElement(_shopElements5, _shopWindow5);
        }

        private void SetShopElement(List<ShopElement> shopElements, Transform shopWindow)
        {
            foreach (var shopElement in shopElements)
            {
                var shopElementUI = Instantiate(_shopElementPrefab).GetComponent<ShopElementUI>();
                
                // Passing false keeps the prefab's local layout relative to its new parent.
                shopElementUI.transform.SetParent(shopWindow, false);
                
                shopElementUI.SetElement(shopElement);

                _shopElements.Add(shopElementUI);
            }
        }
    }
}
