/*
 * Trigger handler that also stores the level object a TriggerOwner trigger compares events
 * against; the three-argument constructor leaves that object null.
 */
using Belmera.Common.Events;
using Belmera.Common.Triggers;

namespace Belmera.Game.LevelObject
{
    public class TriggerWithLevelObjectHandler<TEvent, TEventType, TEventTarget> : TriggerHandler<TEvent, TEventType, TEventTarget>
        where TEvent : BaseEvent<TEventType, TEventTarget> 
        where TEventType : struct, System.IConvertible
    {
        /// <summary>
        /// Set only by the four-argument constructor and read by the TriggerOwner check in
        /// TriggerWithLevelObject.
        /// </summary>
        private LevelObject _targetLevelObject;

        public LevelObject TargetLevelObject => _targetLevelObject;

        public TriggerWithLevelObjectHandler(int neededCount, TEventType eventType, Trigger<TEvent, TEventType, TEventTarget> trigger) : base(neededCount, eventType, trigger)
        {
        }
        
        public TriggerWithLevelObjectHandler(int neededCount, TEventType eventType, Trigger<TEvent, TEventType, TEventTarget> trigger, LevelObject targetLevelObject) : base(neededCount, eventType, trigger)
        {
            _targetLevelObject = targetLevelObject;
        }
    }
}
