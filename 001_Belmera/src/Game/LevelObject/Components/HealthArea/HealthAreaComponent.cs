/*
 * Area component that, while active, changes the health of affected objects by a fixed amount once
 * per interval and counts the ticks. Each tick waits first, then increments the counter, modifies
 * every active affected health component and dispatches Modified, even when no component was
 * affected.
 */
using System.Collections;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.Health;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.HealthArea
{
    public class HealthAreaComponent : AbstractAreaComponent<HealthAreaComponentState, HealthComponent>
    {
        public int ModifyTimesCounter { get; private set; }

        private Coroutine _coroutine;

        protected override void ActivateCurrentState()
        {
            base.ActivateCurrentState();
            
            ModifyTimesCounter = 0;
            // The counter restarts at 0 with every activation; the base call subscribes to area
            // events before ticking starts.
            _coroutine = StartCoroutine(ModifyHealth());
        }
        
        protected override void DeactivateCurrentState()
        {
            base.DeactivateCurrentState();

            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
        }

        private IEnumerator ModifyHealth()
        {
            // The interval is read once each time the coroutine starts. Example: an interval of 2
            // and a modifier of -10 give a counter of 3 and 30 health lost after 6 seconds, for an
            // object affected the whole time.
            var wait = new WaitForSeconds(CurrentState.TimeInterval);
            
            while (true)
            {
                yield return wait;

                ModifyTimesCounter++;
                
                foreach (var healthComponent in AffectedComponents)
                {
                    healthComponent.Modify(CurrentState.HealthModifier);
                }
                
                SceneSingleton<EventManager>.Instance.DispatchEvent(
                    new HealthAreaComponentEvent(HealthAreaComponentEventType.Modified, this));
            }
        }
    }
}
