/*
 * Subscribes once in Start to the Button on the same object and, on each click, switches to the
 * scene set in the inspector through the shared SceneSwitcher.
 */
using Belmera.Common.SceneManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Belmera.Common.UI
{
  public class SceneSwitchingButton : MonoBehaviour
  {
    [SerializeField] SceneField _nextScene;

    public void Start()
    {
      GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
      SceneSwitcher.Instance.SwitchScene(_nextScene);
    }
  }
}
