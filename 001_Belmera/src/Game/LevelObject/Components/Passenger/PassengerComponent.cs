/*
 * Lets a level object board and leave transports by listening to transport events. On
 * LandingStarted from a transport whose tags match, it checks that the passenger's world-space
 * point is near the transport and asks the transport to take it. It then remembers that transport
 * and reports TransportArrived, or reports LandingFailed. On UnloadingStarted from the remembered
 * transport it unloads itself, reports ExitFromTransport and forgets the transport. The listener
 * is added on activation and removed on deactivation.
 */
using System;
using Belmera.Game.LevelObject.Components.Transport;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;

namespace Belmera.Game.LevelObject.Components.Passenger
{
    public class PassengerComponent : BaseComponent<PassengerComponentState, PassengerComponentStateType>
    {
        public TransportComponent Transport { get { return _transport; } }
        
        public PassengerExitPointType ExitPointType { get { return CurrentState.ExitPointType; } }
        public ITagCollection DropPointTags { get { return CurrentState.DropPointTags; } }
        
        /// <summary>
        /// The transport the passenger is in; null while it is not aboard. It is set only after
        /// TakePassenger succeeds and cleared on unloading.
        /// </summary>
        private TransportComponent _transport;
        
        protected override void ActivateCurrentState()
        {
            // The listener is added before the state type is checked, so it is already registered
            // when an unknown type throws below.
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance.AddEventListener<TransportComponentEvent>(OnTransportEvent);
            switch (CurrentState.StateType)
            {
                case PassengerComponentStateType.InTransport:
                case PassengerComponentStateType.WaitTransport:
                case PassengerComponentStateType.RunToTransport:
                    break;
                default:
                    // Only the three listed state types are accepted; any other value throws on
                    // activation.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        protected override void OnActivationComplete()
        {
        
        }

        protected override void DeactivateCurrentState()
        {
            // The null-conditional call means deactivation does not throw when no event manager
            // instance exists.
            SceneSingleton<Belmera.Common.Events.EventManager>.Instance?.RemoveEventListener<TransportComponentEvent>(OnTransportEvent);
        }

        private void OnTransportEvent(TransportComponentEvent baseEvent)
        {
            if (CurrentState == null)
            {
                return;
            }
            TransportComponent transport = baseEvent.Target;
            // Transport events whose transport fails the state's TransportTags check are ignored,
            // so a passenger only reacts to transports of the configured kinds.
            if (!CurrentState.TransportTags.Contains(transport.LevelObject.TagCollection))
            {
                return;
            }
            switch (baseEvent.EventSubtype)
            {
                case TransportComponentEventType.LandingStarted:
                    // A passenger that is already aboard ignores further landings, so it belongs
                    // to at most one transport at a time.
                    if (_transport!= null)
                    {
                        break;
                    }
                    // The local PassengerPoint is rotated by the object's rotation and offset by
                    // its position, ignoring scale. For example, (1,0,0) under a 90° Y rotation
                    // becomes (0,0,-1) plus the position. Because of &&, TakePassenger runs only
                    // when that point is near.
                    if (transport.IsPointNear(transform.rotation * CurrentState.PassengerPoint + transform.position) && transport.TakePassenger(this))
                    {
                        _transport = transport;
                        // _transport is set before the event is dispatched, so listeners such as
                        // the passenger trigger already see the transport.
                        SceneSingleton<Belmera.Common.Events.EventManager>.Instance.DispatchEvent(new PassengerComponentEvent(PassengerComponentEventType.TransportArrived, this));
                    }
                    else
                    {
                        // LandingFailed is sent for every matching landing the passenger does not
                        // join, including ones where it was simply too far away.
                        SceneSingleton<Belmera.Common.Events.EventManager>.Instance.DispatchEvent(new PassengerComponentEvent(PassengerComponentEventType.LandingFailed, this));
                        _transport = null;
                    }
                    break;
                case TransportComponentEventType.UnloadingStarted:
                    if (baseEvent.Target != _transport)
                    {
                        return;
                    }
                   _transport.UnloadPassenger(this);
                   // ExitFromTransport is dispatched before _transport is cleared, so handlers can
                   // still read which transport the passenger left.
                   SceneSingleton<Belmera.Common.Events.EventManager>.Instance.DispatchEvent(new PassengerComponentEvent(PassengerComponentEventType.ExitFromTransport, this));
                   _transport = null;
                    break;
                // Completion events need no action; any subtype not listed here throws.
                case TransportComponentEventType.LandingCompleted: 
                case TransportComponentEventType.UnloadingComplete:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
