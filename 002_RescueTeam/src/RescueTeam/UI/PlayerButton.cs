/*
 * Sets the profile buttons once at Start from the number of stored profile names.
 */
using Belmera.Common.Events;
using RescueTeam.Profiles;
using UnityEngine;
using UnityEngine.UI;
using Belmera.Utils.Singleton;

namespace RescueTeam.UI
{
    public class PlayerButton : MonoBehaviour
    {
        [SerializeField] private Button _btnCreate;
        [SerializeField] private Button _btnDelete;

        private void Start()
        {
            // With no profile name list, both buttons keep their editor state.
            if (ProfileManager.Instance.GetProfileNames() == null)
            {
                return;
            }
            // With exactly one profile, Delete is disabled.
            if (ProfileManager.Instance.GetProfileNames().Count == 1)
            {
                _btnDelete.interactable = false;
            }

            // With 15 or more profiles, Create is disabled.
            if (ProfileManager.Instance.GetProfileNames().Count >= 15)
            {
                _btnCreate.interactable = false;
            }
        }
    }
}
