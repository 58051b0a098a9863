/*
 * One selectable entry in the player list. Init joins its Toggle to the shared group, shows the
 * name, and switches itself on if it matches PlayerManager.CurrentNamePlayer.
 */
using RescueTeam.Profiles;
using UnityEngine;
using UnityEngine.UI;
using Belmera.Utils.Singleton;

namespace RescueTeam.PlayerManager
{
    public class Player : MonoBehaviour
    {
        [SerializeField] Text _name;
        
        public string PlayerName => _name.text;

        public void Init(string playerName, ToggleGroup toggleGroup)
        {
            GetComponent<Toggle>().group = toggleGroup;
            _name.text = playerName;
            GetComponent<Toggle>().onValueChanged.AddListener(OnChoosePlayer);
            // The listener is attached before isOn is set, so switching the matching entry on also
            // writes CurrentNamePlayer back through OnChoosePlayer.
            if (SceneSingleton<PlayerManager>.Instance.CurrentNamePlayer != playerName) return;
            GetComponent<Toggle>().isOn = true;
        }

        private void OnChoosePlayer(bool value)
        {
            // Only the toggle being switched on writes the name; the off event from the previous
            // entry is ignored.
            if (value)
            {
                SceneSingleton<PlayerManager>.Instance.CurrentNamePlayer = PlayerName;
            }
        }
    }
}
