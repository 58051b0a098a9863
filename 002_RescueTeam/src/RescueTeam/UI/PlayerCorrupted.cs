/*
 * Hides itself on Awake and opens through AnimationWindow when a PlayerEvent arrives. Its listener
 * stays registered while hidden and is only removed on destroy.
 */
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.UI
{
    public class PlayerCorrupted : MonoBehaviour
    {
        private void Awake()
        {
            EventManager.Instance.AddEventListener<PlayerEvent>(OnPlayerCorrupted);
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            EventManager.Instance?.RemoveEventListener<PlayerEvent>(OnPlayerCorrupted);
        }

        private void OnPlayerCorrupted(PlayerEvent playerEvent)
        {
            // Opens for any PlayerEvent, whatever its subtype.
            AnimationWindow.Instance.Open(gameObject);
        }
    }
}
