/*
 * Defines triggers as ScriptableObject assets that create handlers. BaseTrigger exposes GetHandler
 * without generic types, and Trigger passes its serialized event subtype and needed count, with
 * itself, to a new TriggerHandler. Each GetHandler call makes a separate handler, so counts live
 * in handlers rather than in the asset, and subclasses decide through EventFitsConditions which
 * matching events count.
 */
using System;
using UnityEngine;

namespace Belmera.Common.Triggers
{ 
  public abstract class BaseTrigger : ScriptableObject
  {
    public abstract ITriggerHandler GetHandler();
  }

  public abstract class Trigger<TEvent, TEventType, TEventTarget> : BaseTrigger 
    where TEvent : Events.BaseEvent<TEventType, TEventTarget>
    where TEventType : struct, IConvertible
  {
    [SerializeField] TEventType _eventType;
    /// <summary>
    /// A value of zero or less completes on the first counted event, because IncreaseCount tests
    /// with &gt;=.
    /// </summary>
    [SerializeField] int _neededCount;

    protected TEventType EventType => _eventType;
    protected int NeededCount => _neededCount;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="Trigger&lt;TEvent, TEventType, TEventTarget&gt;"/> class.
    /// </summary>
    protected Trigger()
    {
    }
    #endregion Constructors

    #region Methods (2) 

    public override ITriggerHandler GetHandler()
    {
      return new TriggerHandler<TEvent, TEventType, TEventTarget>(_neededCount, _eventType, this);
    }

    // Public Methods (2) 
    public abstract bool EventFitsConditions(TEvent triggerEvent, TriggerHandler<TEvent, TEventType, TEventTarget> triggerHandler);
    #endregion Methods 
  }
}
