/*
 * Quits the application when its button is clicked, and on each Escape press asks the window
 * manager to open the exit window.
 */
using UnityEngine;
using UnityEngine.UI;
using Belmera.Utils.Singleton;

namespace RescueTeam
{

    public class ApplicationQuit : MonoBehaviour
    {

        [SerializeField]
        private GameObject _windowExit;


        private void Awake()
        {
            var button = GetComponent<Button>();
            if (button == null)
                return;

            button.onClick.AddListener(Quit);
        }

        private void Update()
        {
            // Open ignores the request while an animation runs or if that window is already on the
            // stack.
            if (!Input.GetKeyDown(KeyCode.Escape))
                return;

            SceneSingleton<AnimationWindow>.Instance.Open(_windowExit);
        }

        private void Quit()
        {
            Application.Quit();
        }
    }
}
