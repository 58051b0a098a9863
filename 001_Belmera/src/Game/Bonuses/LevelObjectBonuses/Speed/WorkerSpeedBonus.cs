/*
 * Creatable speed bonus asset adding nothing beyond SpeedBonus.
 */
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/Worker speed bonus", fileName = "WorkerSpeedBonus")]
    public class WorkerSpeedBonus : SpeedBonus
    {
    }
}
