/*
 * Base for bonuses that apply only to chosen level objects: an object is affected when any
 * configured entry matches it, so an empty list affects none.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses
{
	public abstract class LevelObjectBonus : Bonus
	{
		#region Serialized fields

		[SerializeField] private List<AffectedLevelObject> _affectedLevelObjects;

		#endregion

		#region Public methods

		public bool IsLevelObjectAffected(LevelObject.LevelObject levelObject)
		{
			return _affectedLevelObjects.Any(affectedLevelObject =>
				affectedLevelObject.IsLevelObjectAffected(levelObject));
		}

		#endregion
	}
}
