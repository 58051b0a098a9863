/*
 * Trigger base that adds a level-object filter to event matching. _targetType chooses the filter:
 * any object, the object that owns the handler, an instance or prefab id, or a tag intersection.
 * Subclasses supply the LevelObject for each event through GetEventLevelObject.
 */
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    public abstract class TriggerWithLevelObject<TEvent, TEventType, TEventTarget> : Trigger<TEvent, TEventType, TEventTarget>, ITriggerWithLevelObject
        where TEvent : BaseEvent<TEventType, TEventTarget> 
        where TEventType : struct, System.IConvertible
    {
        [SerializeField] private TriggerWithLevelObjectType _targetType;
        [SerializeField, HideInInspector] private TagCollection _targetTags;
        [SerializeField, HideInInspector] private int _targetPrefabId;
        [SerializeField, HideInInspector] private int _targetInstanceId;

        protected abstract LevelObject GetEventLevelObject(TEvent triggerEvent);

        public TagCollection TargetTags => _targetTags;

        public TriggerWithLevelObjectType TargetType => _targetType;

        /// <summary>
        /// TriggerOwner needs an owner object, so callers must use the overload that takes one;
        /// this plain overload throws for that type.
        /// </summary>
        public override ITriggerHandler GetHandler()
        {
            if (_targetType == TriggerWithLevelObjectType.TriggerOwner)
            {
                throw new System.NotImplementedException("For trigger type 'TriggerOwner' you need to call GetHandler(LevelObject levelObject) instead");
            }
            return base.GetHandler();
        }

        /// <summary>
        /// Builds a handler that remembers the given object for the TriggerOwner comparison.
        /// </summary>
        public ITriggerHandler GetHandler(LevelObject levelObject)
        {
            return new TriggerWithLevelObjectHandler<TEvent, TEventType, TEventTarget>(NeededCount, EventType, this, levelObject);
        }

        public override bool EventFitsConditions(TEvent triggerEvent, TriggerHandler<TEvent, TEventType, TEventTarget> triggerHandler)
        {
            switch (_targetType)
            {
                case TriggerWithLevelObjectType.Any:
                    return true;
                case TriggerWithLevelObjectType.TriggerOwner:
                    // The cast assumes the handler came from GetHandler(levelObject); a handler
                    // built without an owner has a null TargetLevelObject.
                    return GetEventLevelObject(triggerEvent) == ((TriggerWithLevelObjectHandler<TEvent, TEventType, TEventTarget>)triggerHandler).TargetLevelObject;
                case TriggerWithLevelObjectType.Deprecated:
                    // A non-zero instance id takes precedence; with id 0 the match falls back to
                    // the prefab id.
                    if (_targetInstanceId != 0)
                    {
                        return GetEventLevelObject(triggerEvent).InstanceId == _targetInstanceId;
                    }
                    return GetEventLevelObject(triggerEvent).PrefabId == _targetPrefabId;
                case TriggerWithLevelObjectType.LevelObjectWithTags:
                    // One shared tag is enough for a match.
                    return GetEventLevelObject(triggerEvent).TagCollection.HasIntersection(_targetTags);
                default:
                    return false;
            }
        }
    }
}
