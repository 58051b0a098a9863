/*
 * Creatable speed bonus asset adding nothing beyond the inherited speed modifier.
 */
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
	[CreateAssetMenu(menuName = "Belmera/Bonus/Resource value producer speed bonus", fileName = "ResourceValueProducerSpeedBonus")]
	public class ResourceValueProducerSpeedBonus : SpeedBonus
	{
	}
}
