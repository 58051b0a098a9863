/*
 * Announces a change to a runner's backpack. It carries the subtype, the runner and the list of
 * resource values affected, which is stored as the same list object that was passed in.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.Resources;

namespace Belmera.Game.LevelObject.Components.Runner
{
    public class RunnerBackpackEvent : BaseEvent<RunnerBackpackEventType, RunnerComponent>
    {
        
        public List<ResourceValue> Resources { get; }
        
        public RunnerBackpackEvent(RunnerBackpackEventType eventSubtype, RunnerComponent target, List<ResourceValue> resources)
        {
            EventSubtype = eventSubtype;
            Target = target;
            Resources = resources;
        }
    }
}
