/*
 * Level-object bonus carrying one inspector-set speed modifier, exposed read-only to the code that
 * applies it.
 */
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
	public abstract class SpeedBonus : LevelObjectBonus
	{
		#region Serialized fields

		[SerializeField] private float _speedModifier;

		#endregion

		#region Getters

		public float SpeedModifier => _speedModifier;

		#endregion
	}
}
