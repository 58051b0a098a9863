/*
 * Counts events of one subtype that its Trigger asset accepts and reports through the
 * EventManager. Start resets the count and subscribes, each matching event calls IncreaseCount,
 * and IncreaseCount sends an update event below the needed count and a complete event when it is
 * reached. After completion, further events are ignored until Start runs again; Stop only
 * unsubscribes.
 */
using System;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;

namespace Belmera.Common.Triggers
{
  public class TriggerHandler<TEvent, TEventType, TEventTarget> : ITriggerHandler
    where TEvent : BaseEvent<TEventType, TEventTarget>
    where TEventType : struct, IConvertible
  {
    private int _currentCount;

    private TEventType _eventType;

    private Trigger<TEvent, TEventType, TEventTarget> _trigger;

    protected TEventType EventType
    {
      get => _eventType;
      set => _eventType = value;
    }

    protected Trigger<TEvent, TEventType, TEventTarget> Trigger
    {
      get => _trigger;
      set => _trigger = value;
    }

    public int NeededCount { get; protected set; }

    public bool IsComplete { get; private set; }

    public int CurrentCount => _currentCount;

    #region Constructors (1) 

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public TriggerHandler(int neededCount, TEventType eventType, Trigger<TEvent, TEventType, TEventTarget> trigger)
    {
      NeededCount = neededCount;
      _eventType = eventType;
      _trigger = trigger;
    }
    #endregion Constructors 

    #region Methods (5) 

    // Public Methods (3) 

    public virtual void Start()
    {
      IsComplete = false;
      _currentCount = 0;

      // The count and IsComplete reset here rather than in Stop, so a stopped handler keeps its
      // last state until it is restarted.
      EventManager.Instance.AddEventListener<TEvent>(OnEvent);
    }

    public virtual void Stop()
    {
      // ?. skips unsubscribing when no EventManager instance exists.
      EventManager.Instance?.RemoveEventListener<TEvent>(OnEvent);
    }

    // Protected Methods (2) 

    protected virtual void OnEvent(TEvent triggerEvent)
    {
      // The trigger's own check runs only for events whose subtype equals this handler's.
      if ( !triggerEvent.EventSubtype.Equals(_eventType)
        || !_trigger.EventFitsConditions(triggerEvent, this) )
      {
        return;
      }

      IncreaseCount();
    }

    /// <summary>
    /// Increases the count.
    /// </summary>
    protected void IncreaseCount()
    {
      if (IsComplete)
      {
        return;
      }

      ++_currentCount;

      // Example: with NeededCount 3, the first two calls send TriggerHandlerUpdate, the third
      // sends TriggerHandlerComplete, and later calls return early.
      if (_currentCount >= NeededCount)
      {
        IsComplete = true;
        EventManager.Instance.DispatchEvent(new TriggerHandlerEvent(TriggerHandlerEventType.TriggerHandlerComplete, this));
      }
      else
      {
        EventManager.Instance.DispatchEvent(new TriggerHandlerEvent(TriggerHandlerEventType.TriggerHandlerUpdate, this));
      }
    }
    #endregion Methods 
  }
}
