/*
 * Contract that EventManager implements: add and remove typed listeners, and dispatch an event to
 * the listeners for its type.
 */
namespace Belmera.Common.Events
{
    public interface IEventManager
    {
        void AddEventListener<T>(System.Action<T> eventDelegate) where T : BaseEvent;
        void RemoveEventListener<T>(System.Action<T> eventDelegate) where T : BaseEvent;
        void DispatchEvent(BaseEvent baseEvent);
    }
}
