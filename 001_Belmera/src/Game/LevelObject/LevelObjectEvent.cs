/*
 * Event that names a LevelObject and what happened to it, both set once through the constructor.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject
{
    public class LevelObjectEvent: BaseEvent<LevelObjectEventType, LevelObject>
    {
        public LevelObjectEvent(LevelObjectEventType eventSubtype, LevelObject target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
