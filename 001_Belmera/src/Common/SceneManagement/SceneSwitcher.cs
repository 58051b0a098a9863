/*
 * Switches scenes asynchronously through one application-wide instance and reports each step as a
 * SceneSwitcherEvent. SwitchScene sends a start event, records the scene being left and runs a
 * coroutine that sends progress every 0.1 seconds until loading reaches 0.9, then lets the scene
 * activate. The activeSceneChanged handler registered in Init sends the completion event.
 */
using System.Collections;
using Belmera.Common.Events;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belmera.Common.SceneManagement
{
  public class SceneSwitcher : ApplicationSingleton<SceneSwitcher>
  {
    #region SceneSwitching

    private string _lastSceneName;

    IEnumerator LoadNewScene(string sceneName)
    {
      WaitForSeconds wait = new WaitForSeconds(0.1f);
      AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);

      // With activation held back, Unity stops load progress at 0.9, which is what ends the loop.
      async.allowSceneActivation = false;

      while (async.progress < 0.9f)
      {
        // Reported progress is shifted up by 0.1; for example, a load progress of 0.5 is sent as
        // 0.6.
        EventManager.Instance.DispatchEvent(new SceneSwitcherEvent(SceneSwitcherEventType.SceneSwitchingProgress, async.progress + 0.1f));
        yield return wait;
      }

      async.allowSceneActivation = true;
    }

    public void SwitchScene(string sceneName)
    {
      // A null or empty name switches back to the scene left last time; if none is recorded, the
      // call does nothing.
      sceneName = (!string.IsNullOrEmpty(sceneName)) ? sceneName : Instance._lastSceneName;

      if (string.IsNullOrEmpty(sceneName))
      {
        return;
      }

      EventManager.Instance.DispatchEvent(new SceneSwitcherEvent(SceneSwitcherEventType.SceneSwitchingStarted, 0));

      // Reloading the current scene keeps the earlier recorded scene, so the recorded scene is
      // never the one being reloaded.
      if (!sceneName.Equals(SceneManager.GetActiveScene().name))
      {
        _lastSceneName = SceneManager.GetActiveScene().name;
      }

      // WaitForSeconds uses scaled time, so a time scale of 0 would stall the progress coroutine.
      Time.timeScale = 1;
      StartCoroutine(LoadNewScene(sceneName));
    }
    #endregion

    #region Initialisation

    protected override void Init()
    {
      SceneManager.activeSceneChanged += OnSceneChanged;
    }

    static void OnSceneChanged(Scene oldScene, Scene newScene)
    {
      EventManager.Instance.DispatchEvent(new SceneSwitcherEvent(SceneSwitcherEventType.SceneSwitchingComplete, 1));
    }
    #endregion
  }
}
