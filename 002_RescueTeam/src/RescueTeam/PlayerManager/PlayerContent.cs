/*
 * Fills this object with one Player entry per profile name each time it is enabled, and destroys
 * them when it is disabled. The list is therefore rebuilt from ProfileManager on every show. The
 * entries share the ToggleGroup on this same GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RescueTeam.Profiles;
using Belmera.Utils.Singleton;

namespace RescueTeam.PlayerManager
{
    public class PlayerContent : MonoBehaviour
    {
        [SerializeField] private GameObject _player;

        private ToggleGroup _toggleGroup;

        private List<GameObject> _playersGameObject;

        public void OnEnable()
        {
            var playerNames = SceneSingleton<ProfileManager>.Instance.GetProfileNames();

            _toggleGroup = GetComponent<ToggleGroup>();
            // A fresh list on each enable, so OnDisable destroys only what the latest OnEnable
            // created.
            _playersGameObject = new List<GameObject>();

            foreach (var playerName in playerNames)
            {
                GameObject player = Instantiate(_player, transform);
                _playersGameObject.Add(player);
                player.GetComponent<Player>().Init(playerName, _toggleGroup);
                player.SetActive(true);
            }
        }

        private void OnDisable()
        {
            _playersGameObject.ForEach(Destroy);
        }
    }
}
