/*
 * Binds a toggle to the active profile's tutorial flag. The toggle shows the stored value on awake
 * and on each enable. Changing it writes the flag back and dispatches a hints-changed event.
 */
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using RescueTeam.Profiles;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam
{
    public class ActivateTutorials : MonoBehaviour
    {
        
        private void Awake()
        {
            var toggle = GetComponent<Toggle>();
            if (toggle == null)
                return;
            toggle.isOn = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Tutorial;
            toggle.onValueChanged.AddListener(ActivateTutorial);
        }

        private void OnEnable()
        {
            var toggle = GetComponent<Toggle>();
            // Refreshing on each enable picks up changes made elsewhere while the toggle was
            // hidden.
            toggle.isOn = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Tutorial;
        }

        private void ActivateTutorial(bool showTutorial)
        {
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Tutorial = showTutorial;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new HintsEvent(HintsEventType.Changed));
        }

    }

}
