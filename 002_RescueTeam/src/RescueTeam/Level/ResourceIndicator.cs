/*
 * Shows the current count of one resource in the Text on the same GameObject. The count is read
 * from the scene's Level singleton when the component is enabled and again on every
 * ResourceValueEvent, whichever resource that event concerns. Awake caches the Text before
 * OnEnable first uses it.
 */
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using UnityEngine;
using UnityEngine.UI;
using Belmera.Utils.Singleton;

namespace RescueTeam.Level
{
    public class ResourceIndicator : MonoBehaviour
    {
        [SerializeField] private Resource _resource;
        private Text _text;

        private void Awake()
        {
            _text = GetComponent<Text>();
        }

        private void OnEnable()
        {
            UpdateResources();
            SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueEvent>(OnResources);
        }

        private void OnDisable()
        {
            // The ?. skips removal when the EventManager singleton returns null.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<ResourceValueEvent>(OnResources);
        }

        private void OnResources(ResourceValueEvent resourceValue)
        {
            UpdateResources();
        }
        
        private void UpdateResources()
        {
            _text.text = SceneSingleton<Belmera.Game.Level.Level>.Instance.GetResourceCount(_resource).ToString();
        }
    }
}
