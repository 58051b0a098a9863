/*
 * Event that carries an achievement and what happened to it, such as completion.
 */
using Belmera.Common.Events;

namespace RescueTeam.Achievements
{
    public class AchievementEvent : BaseEvent<AchievementEventType, Achievement>
    {
        public AchievementEvent(AchievementEventType eventSubtype, Achievement target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
