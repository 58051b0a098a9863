/*
 * Button handler that returns from a level to a map. It chooses the collector map when
 * StoryLineManager reports collector mode and the main map otherwise.
 */
using Belmera.Common.SceneManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Level.GlobalMap
{
    public class SwitchingSceneMap : MonoBehaviour
    {
        [SerializeField] private SceneField _mapGlobalScene;
        [SerializeField] private SceneField _mapCollectorScene;
        public void Start()
        {
            // Requires a Button on the same GameObject; the listener is attached once in Start.
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            SceneSingleton<SceneSwitcher>.Instance.SwitchScene(SceneSingleton<StoryLineManager>.Instance.IsCollectorLevel ? _mapCollectorScene : _mapGlobalScene);
        }
    }
}
