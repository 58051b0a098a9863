using Belmera.Common.Events;

namespace Belmera.Game.Level
{
    /// <summary>
    /// Raised when a level condition's count changes, when it is complete and when its completion is cancelled.
    /// </summary>
    public class LevelConditionEvent : BaseEvent<LevelConditionEventType, LevelCondition>
    {
        public LevelConditionEvent(LevelConditionEventType eventSubtype, LevelCondition target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
