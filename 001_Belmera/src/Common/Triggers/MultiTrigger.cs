/*
 * Asset that groups other trigger assets: its handler makes one child handler for each listed
 * trigger and counts a round each time all of them complete. EventFitsConditions accepts every
 * event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Common.Triggers
{
  [CreateAssetMenu(menuName = "Belmera/Trigger/MultiTrigger")]
  public class MultiTrigger : Trigger<TriggerHandlerEvent, TriggerHandlerEventType, ITriggerHandler>
  {
    [SerializeField] List<BaseTrigger> _triggers;
    
    #region Methods (2) 

    // Public Methods (2) 

    public override ITriggerHandler GetHandler()
    {
      return new MultiTriggerHandler(NeededCount, EventType, this, _triggers);
    }

    public override bool EventFitsConditions(TriggerHandlerEvent triggerEvent, TriggerHandler<TriggerHandlerEvent, TriggerHandlerEventType, ITriggerHandler> triggerHandler)
    {
      return true;
    }
    #endregion Methods 
  }
}
