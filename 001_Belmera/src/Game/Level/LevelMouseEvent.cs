using Belmera.Common.Events;

namespace Belmera.Game.Level
{
    /// <summary>
    /// Mouse input on the level; Target is the handler under the pointer, or null over empty ground.
    /// </summary>
    public class LevelMouseEvent : BaseEvent<LevelMouseEventType, IOnLevelMouseHandler>
    {
        public LevelMouseEvent(LevelMouseEventType eventSubtype, IOnLevelMouseHandler target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
