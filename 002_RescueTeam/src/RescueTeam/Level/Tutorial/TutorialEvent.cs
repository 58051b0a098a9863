/*
 * Wraps a tutorial event subtype together with the LevelTutorial it concerns as one typed event.
 */
using Belmera.Common.Events;

namespace RescueTeam.Level.Tutorial
{
    public class TutorialEvent : BaseEvent<TutorialEventType, LevelTutorial>
    {
        public TutorialEvent(TutorialEventType eventSubtype, LevelTutorial target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
