/*
 * Creatable speed bonus asset adding nothing beyond the inherited speed modifier.
 */
using Belmera.Common.Audio;
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
	[CreateAssetMenu(menuName = "Belmera/Bonus/Runner speed bonus", fileName = "RunnerSpeedBonus")]
	public class RunnerSpeedBonus : SpeedBonus
	{
	}
}
