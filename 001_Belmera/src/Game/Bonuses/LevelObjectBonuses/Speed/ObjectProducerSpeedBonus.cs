/*
 * Creatable speed bonus asset with no members of its own; its data comes from SpeedBonus.
 */
using System;
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/Object producer speed bonus", fileName = "ObjectProducerSpeedBonus")]
    public class ObjectProducerSpeedBonus : SpeedBonus
    {
    }
}
