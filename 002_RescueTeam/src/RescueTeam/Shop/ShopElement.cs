/*
 * Scriptable asset for one shop item, made from the asset menu: its localization keys, star cost,
 * image and a Bonus reference. IsBought is a plain runtime field; purchases persist in the player
 * profile under the name key, which is how ShopElementUI checks them.
 */
using Belmera.Game.Bonuses;
using UnityEngine;

namespace RescueTeam.Shop
{
    [CreateAssetMenu(fileName = "ShopElement", menuName = "Bonus/ShopElement")]
    public class ShopElement : ScriptableObject
    {
        [SerializeField] private string _nameKey;
        [SerializeField] private int _cost;
        [SerializeField] private string _descriptionKey;
        [SerializeField] private Sprite _elementImage;
        [SerializeField] private Bonus _bonuses;
        private bool _isBought;

        public string NameKey => _nameKey;

        public int Cost => _cost;

        public string Descriptionkey => _descriptionKey;

        public Sprite ElementImage => _elementImage;
        
        public bool IsBought { get => _isBought; set => _isBought = value; }
    }
}
