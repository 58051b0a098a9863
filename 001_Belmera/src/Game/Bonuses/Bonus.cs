/*
 * Scriptable bonus asset that charges its resource costs, runs the subclass activation hook,
 * registers itself with the scene's Level and announces the change through the EventManager.
 * Deactivate undoes this in the same order: hook, stop timer, unregister, announce. Continuous
 * bonuses end themselves after Duration through a coroutine hosted on Level; Endless ones stay
 * active until Deactivate is called.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.TaskManagement;
using UnityEngine;
using Belmera.Utils.Singleton;

namespace Belmera.Game.Bonuses
{
	public abstract class Bonus : ScriptableObject
	{
		#region Serialized fields

		[SerializeField] private BonusType _type;
		[SerializeField] private float _duration;
		[SerializeField] private List<TaskCost> _costs;

		#endregion
		/// <summary>
		/// Handle from Level.StartCoroutine, set only for Continuous bonuses, so Deactivate can
		/// cancel the pending timed deactivation.
		/// </summary>
		private Coroutine _bonusCoroutine;

		#region Getters

		public float Duration => _duration;

		#endregion

		#region Public methods

		public void Activate()
		{
		    if (!CostsAvailable())
		        return;
		    
		    foreach (var cost in _costs)
		    {
		        // Worker costs count toward CostsAvailable but are never deducted here.
		        if (!(cost.Resource is Resources.WorkerResource))
		            SceneSingleton<Level.Level>.Instance.ModifyResourceCount(cost.Resource, -cost.ResourceCount);
		    }

			PerformActivation();
			SceneSingleton<Level.Level>.Instance.AddBonus(this);
			SceneSingleton<EventManager>.Instance.DispatchEvent(new BonusEvent(BonusEventType.Activated, this));

			switch (_type)
			{
				case BonusType.Continuous:
					// A ScriptableObject cannot run coroutines, so the scene's Level hosts the
					// timer.
					_bonusCoroutine = SceneSingleton<Level.Level>.Instance.StartCoroutine(DeactivationCoroutine());
					break;
				case BonusType.Endless:
					break;
				default:
					throw new System.ArgumentOutOfRangeException();
			}
		}

		public void Deactivate()
		{
			PerformDeactivation();
			
			if (_bonusCoroutine != null) 
				SceneSingleton<Level.Level>.Instance.StopCoroutine(_bonusCoroutine);
			
			SceneSingleton<Level.Level>.Instance.RemoveBonus(this);
			SceneSingleton<EventManager>.Instance.DispatchEvent(new BonusEvent(BonusEventType.Deactivated, this));
		}

		public bool CostsAvailable()
		{
		    return _costs.All(cost => cost.IsAvailable());
		}

		#endregion

		#region Abstract and virtual methods

		protected virtual void PerformActivation()
		{
		}

		protected virtual void PerformDeactivation()
		{
		}

		#endregion

		#region Coroutines

		private IEnumerator DeactivationCoroutine()
		{
			yield return new WaitForSeconds(_duration);
			Deactivate();
		}

		#endregion
	}
}
