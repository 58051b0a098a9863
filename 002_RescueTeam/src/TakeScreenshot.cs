/*
 * Pressing J saves a screenshot of the active scene to the desktop, named after the scene. The
 * level UI, the cursor and every level object whose tag collection contains the configured tags
 * are hidden for the shot. The coroutine hides them, requests the capture, waits one second and
 * then shows them again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using Belmera.Game.Level;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine.SceneManagement;
using Belmera.Game.LevelObject;

public class TakeScreenshot : MonoBehaviour
{
    [SerializeField]
    private GameObject _levelUI;

    [SerializeField]
    private TagCollection _tags;

    private List<GameObject> _gameObjectsForDeactivate;

    private void Awake()
    {
        _gameObjectsForDeactivate = new List<GameObject>();
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.J))
        {
            StartCoroutine(MakeScreenshot());
        }
    }

    private IEnumerator MakeScreenshot()
    {
        _levelUI.gameObject.SetActive(false);
        // Fills _gameObjectsForDeactivate from the current level objects before any are hidden.
        GetGameObjectForDeactivate();

        if (_gameObjectsForDeactivate != null)
        {
            foreach (GameObject gameObject in _gameObjectsForDeactivate)
            {
                gameObject.SetActive(false);
            }
        }

        Cursor.visible = false;

        ScreenCapture.CaptureScreenshot(Path.Combine( System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop),
            SceneManager.GetActiveScene().name + ".png" ));

        // The capture is taken at the end of the frame rather than during the call, so everything
        // stays hidden through this wait.
        yield return new WaitForSeconds(1f);

        Cursor.visible = true;

        _levelUI.gameObject.SetActive(true);

        if (_gameObjectsForDeactivate != null)
        {
            foreach (GameObject gameObject in _gameObjectsForDeactivate)
            {
                // Each gathered object is set active again, whatever its state before the shot.
                gameObject.SetActive(true);
            }
        }
    }

    private void GetGameObjectForDeactivate()
    {
        // Copied to a list so the level's collection is read once per press.
        List<LevelObject> levelObjects = SceneSingleton<Level>.Instance.LevelObjects.ToList();
        // Each press gathers afresh, so objects destroyed since the last one are not kept.
        _gameObjectsForDeactivate.Clear();

        foreach (var levelObject in levelObjects)
        {
            if(levelObject.TagCollection.Contains(_tags))
            {
                _gameObjectsForDeactivate.Add(levelObject.gameObject);
            }
        }
    }
}
