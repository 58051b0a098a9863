/*
 * Checks that EventManager delivers an event only to listeners registered for its exact runtime
 * type, and that removing a listener ends its deliveries.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Common.SceneManagement;
using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;
using Xunit;

namespace RescueTeam.Tests
{
    public class EventsTests : TestBase
    {
        [Fact]
        public void EventManagerRoutesByExactTypeUntilTheListenerIsRemoved()
        {
            // Both access paths must yield the one manager, so the listeners added here are the
            // ones that dispatch reaches.
            Assert.Same(EventManager.Instance, SceneSingleton<EventManager>.Instance);
            var heard = new List<BaseEvent>();
            void OnTrigger(TriggerHandlerEvent e) => heard.Add(e);
            EventManager.Instance.AddEventListener<TriggerHandlerEvent>(OnTrigger);
            // This BaseEvent listener ends up hearing nothing, because dispatch matches the exact
            // event type and not a base type.
            EventManager.Instance.AddEventListener<BaseEvent>(heard.Add);

            var first = new TriggerHandlerEvent(TriggerHandlerEventType.TriggerHandlerUpdate, null);
            EventManager.Instance.DispatchEvent(first);
            EventManager.Instance.DispatchEvent(new SceneSwitcherEvent(SceneSwitcherEventType.SceneSwitchingProgress, 0.5f));
            EventManager.Instance.RemoveEventListener<TriggerHandlerEvent>(OnTrigger);
            EventManager.Instance.DispatchEvent(new TriggerHandlerEvent(TriggerHandlerEventType.TriggerHandlerComplete, null));

            Assert.Equal(new BaseEvent[] { first }, heard);
        }
    }
}
