/*
 * On start, asks the scene switcher to load the main menu scene, then stops the coroutine that
 * made the request after one second.
 */
using Belmera.Common.SceneManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using System.Collections;
using UnityEngine;

public class CheckScene : MonoBehaviour
{
    [SerializeField]
    private SceneField _mainMenuScene;

    private Coroutine _checkLoading;

    private void Start()
    {
        _checkLoading = StartCoroutine(Cr_Load());
    }

    private IEnumerator Cr_Load()
    {
        SceneSingleton<SceneSwitcher>.Instance.SwitchScene(_mainMenuScene);
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(1f);
        StopLoad();
    }


    private void StopLoad()
    {
        StopCoroutine(_checkLoading);
    }
}
