/*
 * Trigger asset for LevelObject events; the event's target is itself the level object matched
 * against the trigger's target settings.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Level object trigger", fileName = "LevelObjectTrigger")]
    public class LevelObjectTrigger : TriggerWithLevelObject<LevelObjectEvent, LevelObjectEventType, LevelObject>
    {
        protected override LevelObject GetEventLevelObject(LevelObjectEvent triggerEvent)
        {
            return triggerEvent.Target;
        }
    }
}
