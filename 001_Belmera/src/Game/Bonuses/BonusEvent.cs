/*
 * Event payload naming the bonus and whether it was activated or deactivated, as dispatched by
 * Bonus.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using UnityEngine;

namespace Belmera.Game.Bonuses
{
	public class BonusEvent : BaseEvent<BonusEventType, Bonus>
	{
		#region Constructors

		public BonusEvent(BonusEventType eventSubtype, Bonus target)
		{
			EventSubtype = eventSubtype;
			Target = target;
		}

		#endregion
	}
}
