using System;
using System.Collections.Generic;

namespace Belmera.Common.Triggers
{
  public class MultiTriggerHandler : TriggerHandler<TriggerHandlerEvent, TriggerHandlerEventType, ITriggerHandler>
  {
    #region Fields (1) 

    readonly List<ITriggerHandler> _triggerHandlers;
    bool _restarting;
    #endregion Fields 

    #region Constructors (1) 

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public MultiTriggerHandler(int neededCount, TriggerHandlerEventType eventType, Trigger<TriggerHandlerEvent, TriggerHandlerEventType, ITriggerHandler> trigger,
      List<BaseTrigger> triggers) : base(neededCount, eventType, trigger)
    {
      // One child handler is built per trigger, each with its own count.
      _triggerHandlers = new List<ITriggerHandler>();

      foreach (BaseTrigger t in triggers)
      {
        _triggerHandlers.Add(t.GetHandler());
      }
    }
    #endregion Constructors 

    #region Methods (3) 

    // Public Methods (2) 

    public override void Start()
    {
      // The base registers this handler's own listener and resets its count before the children
      // start.
      base.Start();

      foreach (var handler in _triggerHandlers)
      {
        handler.Start();
      }
    }

    public override void Stop()
    {
      base.Stop();

      foreach (var handler in _triggerHandlers)
      {
        handler.Stop();
      }
    }

    // Protected Methods (1) 

    protected override void OnEvent(TriggerHandlerEvent triggerEvent)
    {
      // Ignores events from handlers that are not its own children, and those of children that
      // complete inside their restart, while the others still hold the last round's state.
      if ( _restarting
        || triggerEvent.EventSubtype != TriggerHandlerEventType.TriggerHandlerComplete
        || !_triggerHandlers.Contains(triggerEvent.Target) )
      {
        return;
      }

      foreach (var handler in _triggerHandlers)
      {
        if (!handler.IsComplete)
        {
          return;
        }
      }

      // A child completes only once per Start, so one full round of children adds exactly one to
      // this count; the children then start again for the next round.
      IncreaseCount();

      if (!IsComplete)
      {
        _restarting = true;
        foreach (var handler in _triggerHandlers)
        {
          handler.Stop();
          handler.Start();
        }
        _restarting = false;

        // Children that completed inside their restart are counted once all are restarted.
        OnEvent(triggerEvent);
      }
    }
    #endregion Methods 
  }
}
