/*
 * Serializable pair that links a units base component to the sprite used for its hats.
 */
using Belmera.Game.LevelObject.Components.UnitsBase;
using UnityEngine;

namespace RescueTeam.Common
{
    [System.Serializable]
    public class BuildingHatSprite
    {
        [SerializeField]
        private UnitsBaseComponent _unitsBaseComponent;

        [SerializeField]
        private Sprite _unitsBaseSprite;

        public UnitsBaseComponent UnitsBaseComponent => _unitsBaseComponent;

        public Sprite UnitsBaseSprite => _unitsBaseSprite;
    }
}
