using Belmera.Common.Events;

namespace Belmera.Game.Level
{
    /// <summary>
    /// Raised by the level when it starts, pauses, resumes, is complete or failed.
    /// </summary>
    public class LevelEvent : BaseEvent<LevelEventType, Level>
    {
        public LevelEvent(LevelEventType eventSubtype, Level target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
