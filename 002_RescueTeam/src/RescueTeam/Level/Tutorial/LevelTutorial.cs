/*
 * Models a tutorial step as a level condition. StartListen starts handlers for an open trigger
 * (the inherited Trigger) and a close trigger, then listens for trigger handler events; StopListen
 * undoes both. An event from either handler dispatches an Updated tutorial event, and a handler
 * that completes triggers a check that may dispatch Completed. TooltipUI reads the tag collection
 * and tutorial type to limit tooltips during arrow tutorials.
 */
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Utils.Tags;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Level.Tutorial
{
	[System.Serializable]
	public class LevelTutorial : LevelCondition
	{
		[SerializeField] private BaseTrigger _closeTrigger;
		/// <summary>
		/// Matched against level objects' tags while a WithArrow tutorial is current.
		/// </summary>
		[SerializeField] private TagCollection _tag;
		[SerializeField] private TypeOftutorial _typeOftutorial;
		[SerializeField, LocalizationKey] private string _textKey;

		private bool _isShowed;
		private ITriggerHandler _closeTriggerHandler;

		private bool _isCompleted;

		public BaseTrigger OpenTrigger
		{
			get { return Trigger; }
		}

		public BaseTrigger CloseTrigger
		{
			get { return _closeTrigger; }
		}

		public TagCollection Tag
		{
			get { return _tag; }
		}

		public TypeOftutorial TutorialType
		{
			get { return _typeOftutorial; }
		}

		public string TextKey => _textKey;

		public override void StartListen()
		{
			// Returns early while either handler exists, so a second call adds no listener.
			if (_triggerHandler != null || _closeTriggerHandler != null)
			{
				return;
			}

			if (Trigger != null)
			{
				_triggerHandler = Trigger.GetHandler();
				_triggerHandler.Start();
			}

			if (_closeTrigger != null)
			{
				_closeTriggerHandler = _closeTrigger.GetHandler();
				_closeTriggerHandler.Start();
			}

			EventManager.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerEvent);
			// Checked right after subscribing, so a Dispatcher tutorial, or one whose count is
			// already met, completes as soon as it starts.
			CheckComplete();
		}

		public override void StopListen()
		{
			// Removal runs even when no handler exists, and the null-conditional call tolerates an
			// event manager that is already gone.
			EventManager.Instance?.RemoveEventListener<TriggerHandlerEvent>(OnTriggerEvent);

			if (_triggerHandler == null && _closeTriggerHandler == null)
			{
				return;
			}

			_triggerHandler?.Stop();
			_closeTriggerHandler?.Stop();

			_triggerHandler = null;
			_closeTriggerHandler = null;
		}

		protected override void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent)
		{
			// All conditions share this event type, so events from other conditions' handlers are
			// filtered out here.
			if (_triggerHandler != triggerHandlerEvent.Target && _closeTriggerHandler != triggerHandlerEvent.Target)
			{
				return;
			}

			EventManager.Instance.DispatchEvent(new TutorialEvent(TutorialEventType.Updated, this));

			if (triggerHandlerEvent.EventSubtype == TriggerHandlerEventType.TriggerHandlerComplete)
			{
				CheckComplete();
			}
		}

		protected override void CheckComplete()
		{
			// Dispatcher tutorials complete on every check regardless of counts. Other types need
			// CurrentCount >= NeededCount: with 3 needed, 2 keeps the step open and 3 completes
			// it.
			if (_typeOftutorial == TypeOftutorial.Dispatcher)
			{
				EventManager.Instance.DispatchEvent(new TutorialEvent(TutorialEventType.Completed, this));
				return;
			}

			if (CurrentCount >= NeededCount)
			{
				EventManager.Instance.DispatchEvent(new TutorialEvent(TutorialEventType.Completed, this));
			}
		}

		public enum TypeOftutorial
		{
			WithArrow,
			WithoutArrow,
			Dispatcher
		}
	}

}
