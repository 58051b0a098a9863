/*
 * Spawns a floating popup for each resource a producer yields. The handler ignores every event
 * subtype except Produced. For each resource value not in the exception list, it builds a signed
 * text such as "+5" followed by the resource's symbol. It then instantiates a ResourcePoppup under
 * this object at the producer's position and starts it. The current producer and the text being
 * built are kept in fields shared by the handler and the helpers, so both must be set before
 * ShowResourcePoppup reads them.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Common.ResourceProducerPoppup
{
    public class ResourceProducerPoppup : MonoBehaviour
    {
        [SerializeField] private GameObject _resourcePoppup;
        [SerializeField] private ResourceSymbolDB _resourceSymbol;
        /// <summary>
        /// Resources in this list never get a popup.
        /// </summary>
        [SerializeField] private List<Resource> _exceptionResources;
        
        /// <summary>
        /// Shared scratch value that GetResourceText fills and ShowResourcePoppup passes to the
        /// popup.
        /// </summary>
        private string resourceText;

        /// <summary>
        /// Stored on each Produced event before popups spawn, and used for their position.
        /// </summary>
        private ResourceValueProducerComponent _resourceValueProducerComponent;

        private void Awake()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueProducerComponentEvent>(OnResourceValueProducerEvent);

        }

        private void OnDestroy()
        {
            if (SceneSingleton<EventManager>.Instance != null)
            {
                SceneSingleton<EventManager>.Instance.RemoveEventListener<ResourceValueProducerComponentEvent>(OnResourceValueProducerEvent);
            }
        }

        private void OnResourceValueProducerEvent(ResourceValueProducerComponentEvent baseEvent)
        {
            if (baseEvent.EventSubtype != ResourceValueProducerComponentEventType.Produced)
            {
                return;
            }
            _resourceValueProducerComponent = baseEvent.Target;
            // A null list produces no popups. An empty list loops zero times.
            if (baseEvent.Target.ResourceValues == null)
            {
                return;
            }
            foreach (var resourceValue in baseEvent.Target.ResourceValues)
            {
                if (_exceptionResources.Contains(resourceValue.Resource))
                {
                    continue;
                }
                ShowResourcePoppup(resourceValue);
            }
        }

        private void ShowResourcePoppup(ResourceValue resourceValue)
        {
            // Cleared so that the interpolation in GetResourceText starts from an empty prefix.
            // Otherwise the previous resource's text would be prepended.
            resourceText = null ;
            // The return value is discarded, and the result is read from the resourceText field.
            GetResourceText(resourceValue);
            
            var resorucePoppupIsnstance = Instantiate(_resourcePoppup);
            resorucePoppupIsnstance.transform.SetParent(transform,false);
            // The position is set after parenting, so the popup sits at the producer's world
            // position.
            resorucePoppupIsnstance.transform.position = _resourceValueProducerComponent.transform.position;
            resorucePoppupIsnstance.GetComponent<ResourcePoppup>().Poppup(resourceText);
        }

        private string GetResourceText(ResourceValue resourceValue)
        {
            // Zero counts as non-negative and gets a plus sign. A count of 5 gives "+5", 0 gives
            // "+0", and -3 gives "-3", because the minus comes from the number itself.
            if (resourceValue.Count >= 0)
            {
                return resourceText = $"{"+"}{resourceText}{resourceValue.Count}{GetResoureSymbol(resourceValue.Resource)}";
            }
            return resourceText = $"{resourceText}{resourceValue.Count}{GetResoureSymbol(resourceValue.Resource)}";
        }

        private string GetResoureSymbol(Resource resource)
        {
            foreach (var symbol in _resourceSymbol.Resources)
            {
                // The first matching entry's symbol is used. With no match, an error is logged and
                // null is returned, which adds nothing to the text.
                if (symbol.resource == resource)
                {
                    return symbol.symbol;
                }
            }
            Debug.LogErrorFormat("No symbol for {0}", resource.ToString());
            return null;
        }
    }
}
