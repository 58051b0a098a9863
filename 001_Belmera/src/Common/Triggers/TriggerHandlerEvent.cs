using Belmera.Common.Events;

namespace Belmera.Common.Triggers
{
  public class TriggerHandlerEvent : BaseEvent<TriggerHandlerEventType, ITriggerHandler>
  {
    #region Constructors (1) 

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public TriggerHandlerEvent(TriggerHandlerEventType eventSubtype, ITriggerHandler target)
    {
      // Target is the handler that dispatched the event; MultiTriggerHandler matches its children
      // by it.
      EventSubtype = eventSubtype;
      Target = target;
    }
    #endregion Constructors 
  }
}
