/*
 * Maps Escape to switching to the serialized scene, and Enter or keypad Enter to loading a level
 * from the global map.
 */
using RescueTeam.Profiles;
using Belmera.Common.SceneManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.UI
{
    public class SwitchingSceneHotKey : MonoBehaviour
    {
        [SerializeField] private SceneField scene;
        
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SceneSingleton<SceneSwitcher>.Instance.SwitchScene(scene);
            }

            // The two checks are independent, so both actions run if both keys go down in the same
            // frame.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                SceneSingleton<GlobalMapController>.Instance.LoadLevel();
            }
        }
    }
}
