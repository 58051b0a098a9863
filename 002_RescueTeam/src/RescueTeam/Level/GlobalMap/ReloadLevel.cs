/*
 * Button handler that restarts the level in play by switching to the scene StoryLineManager holds
 * as current.
 */
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Level.GlobalMap
{
    public class ReloadLevel : MonoBehaviour
    {
        public void Start()
        {
            // Requires a Button on the same GameObject.
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            SceneSingleton<SceneSwitcher>.Instance.SwitchScene(SceneSingleton<StoryLineManager>.Instance.CurrentScene);
        }
    }
}
