/*
 * Base types for events sent through EventManager; the generic one adds a struct subtype and a
 * target, which only subclasses can set.
 */
using System;

namespace Belmera.Common.Events
{
    public abstract class BaseEvent { }

    public abstract class BaseEvent<TEventType, TEventTarget> : BaseEvent where TEventType : struct, IConvertible
    {
        public TEventType EventSubtype { get; protected set; }
        public TEventTarget Target { get; protected set; }
    }
}
