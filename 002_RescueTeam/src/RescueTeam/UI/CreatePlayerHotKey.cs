/*
 * Lets Enter or keypad Enter confirm the player-creation window: it creates a player from the name
 * text, empties the input field and closes the window.
 */
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.UI
{
    public class CreatePlayerHotKey : MonoBehaviour
    {
        [SerializeField] private Text _namePlayer;
        [SerializeField] private InputField _inputField;

        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Return) && !Input.GetKeyDown(KeyCode.KeypadEnter))
                return;
            
            // The Text component itself is passed, and the key check runs on every frame while
            // this object is enabled.
            SceneSingleton<PlayerManager.PlayerManager>.Instance.CreatePlayer(_namePlayer);
            
            // Очищаем поле ввода
            _inputField.text = null;
            
            // После создания закрыть окно
            SceneSingleton<AnimationWindow>.Instance.CloseWindow();
        }
    }
}
