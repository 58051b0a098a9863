/*
 * Event carrying a BonusActivated or BonusDeactivated subtype and the bonus activator component
 * that raised it.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.BonusActivator
{
    public class BonusActivatorComponentEvent :
        BaseEvent<BonusActivatorComponentEventType, BonusActivatorComponent>
    {
        public BonusActivatorComponentEvent(BonusActivatorComponentEventType eventSubtype, BonusActivatorComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
