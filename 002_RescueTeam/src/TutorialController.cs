/*
 * Shows a level's tutorials one at a time, either as a dispatcher window, an arrow with a text
 * box, or a text box that closes on click. Awake subscribes only when the level has tutorials and
 * the profile has them switched on. Completed-tutorial events open queued tutorials or close them,
 * mouse clicks dismiss click-to-continue ones, and hint events re-read the setting and close the
 * current one. A tutorial whose target object has no available task is set aside and retried each
 * frame by a coroutine. All of this shares _currentTutorial, _tutorialOpened, _tutorialQueue and
 * _tutorialsDelayed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RescueTeam;
using RescueTeam.Level;
using RescueTeam.Level.Tutorial;
using RescueTeam.Map;
using RescueTeam.Profiles;
using Belmera.Utils.Tags;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class TutorialController : SceneSingleton<TutorialController>, ArtController
{
    [SerializeField] GameObject _arrow;

    [SerializeField] GameObject _textWindow;

    [SerializeField] Text _tutorialText;

    [SerializeField] GameObject _dispatcherWindow;

    [SerializeField] Text _dispatcherText;

    [SerializeField] RectTransform _canvas;

    public LevelTutorial CurrentTutorial
    {
        get { return _currentTutorial; }
    }

    /// <summary>
    /// The tutorial on screen, or null when nothing is shown.
    /// </summary>
    private LevelTutorial _currentTutorial;

    private List<LevelTutorial> _tutorialOnLevel;

    /// <summary>
    /// Tutorials that were triggered but not yet dismissed. Whenever CloseTutorial finishes, it
    /// opens the first entry.
    /// </summary>
    private List<LevelTutorial> _tutorialQueue;

    /// <summary>
    /// Set at the start of OpenTutorial so that a second open while one is showing is refused. It
    /// is cleared by CloseTutorial or when an open is abandoned.
    /// </summary>
    private bool _tutorialOpened;

    private bool _showTutorial;

    private Coroutine _openDelayedTutorialCoroutine;

    /// <summary>
    /// Tutorials put off because their target had no available task. OpenDelayedTutorial retries
    /// the first one.
    /// </summary>
    private List<LevelTutorial> _tutorialsDelayed;

    protected override void Awake()
    {
        base.Awake();
        _tutorialsDelayed = new List<LevelTutorial>();

        _tutorialQueue = new List<LevelTutorial>();

        _showTutorial = ProfileManager.Instance.GetActiveProfile<PlayerProfile>().Tutorial;
        
        var levelConfig = (RescueTeamLevelConfig) Level.Instance.LevelConfig;

        // Listeners are added only when the level has tutorials and the profile shows them.
        // OnDestroy removes them only when _tutorialOnLevel was set below.
        if (levelConfig.Tutorial == null)
            return;
        
        if (!_showTutorial)
            return;

        EventManager.Instance.AddEventListener<TutorialEvent>(OnTutorialEvent);

        EventManager.Instance.AddEventListener<LevelMouseEvent>(OnLevelMouseEvent);

        EventManager.Instance.AddEventListener<HintsEvent>(OnHintsEvent);

        _tutorialOnLevel = levelConfig.Tutorial;

        _tutorialOnLevel.ForEach(tutorial => tutorial.StartListen());
    }

    protected override void Init()
    {
    }

    /// <summary>
    /// Re-reading the setting first means that if hints turned tutorials off, the reopen attempt
    /// inside CloseTutorial is refused by OpenTutorial.
    /// </summary>
    private void OnHintsEvent(HintsEvent hintsEvent)
    {
        _showTutorial = ProfileManager.Instance.GetActiveProfile<PlayerProfile>().Tutorial;

        if (_currentTutorial != null)
        {
            CloseTutorial();
        }
    }

    private void OnLevelMouseEvent(LevelMouseEvent levelMouseEvent)
    {
        if(levelMouseEvent.EventSubtype != LevelMouseEventType.MouseDown)
            return;

        if (_currentTutorial == null)
            return;

        if (!_showTutorial)
            return;

        if (_currentTutorial.TutorialType != LevelTutorial.TypeOftutorial.WithoutArrow)
            return;

        // Dequeuing before closing stops CloseTutorial from opening this same tutorial again as
        // the queue head.
        _tutorialQueue.Remove(_currentTutorial);

        CloseTutorial();
    }

    private void OnTutorialEvent(TutorialEvent tutorialEvent)
    {
        if (tutorialEvent.EventSubtype != TutorialEventType.Completed)
            return;

        if (_tutorialOnLevel == null)
            return;

        if (!_showTutorial)
            return;

        // Tutorials are checked in level order against the event target's triggers. The first one
        // not yet queued whose open trigger matches is queued and opened. A match on a close
        // trigger dequeues that entry and closes the current tutorial, but only while one is open.
        foreach (var tutorial in _tutorialOnLevel)
        {
            if (tutorial.OpenTrigger == tutorialEvent.Target.OpenTrigger && !_tutorialQueue.Contains(tutorial))
            {
                _tutorialQueue.Add(tutorial);

                // If another tutorial is already showing, OpenTutorial refuses. This one stays
                // queued and opens after the current one closes.
                OpenTutorial(tutorial);

                return;
            }

            if (tutorial.CloseTrigger != null)
            {
                if (tutorial.CloseTrigger == tutorialEvent.Target.CloseTrigger && _tutorialOpened)
                {
                    _tutorialQueue.Remove(tutorial);

                    CloseTutorial();

                    return;
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Listeners were added only when _tutorialOnLevel got assigned, so a null list means there
        // is nothing to remove.
        if(_tutorialOnLevel == null)
            return;

        EventManager.Instance?.RemoveEventListener<TutorialEvent>(OnTutorialEvent);

        EventManager.Instance?.RemoveEventListener<LevelMouseEvent>(OnLevelMouseEvent);

        EventManager.Instance?.RemoveEventListener<HintsEvent>(OnHintsEvent);

        _tutorialOnLevel?.ForEach(tutorial => tutorial.StopListen());
    }

    public void CloseTutorial()
    {
        if (_currentTutorial == null)
            return;

        // Only Dispatcher entries are dequeued here, while the mouse and close-trigger paths
        // dequeue their own entries first. The close event with this controller as target lets
        // LevelUIAnimation reopen the level UI, and mouse input is handed back to the level.
        if (_currentTutorial.TutorialType == LevelTutorial.TypeOftutorial.Dispatcher)
        {
            EventManager.Instance.DispatchEvent(new WindowEvent(WindowEventType.Close, this));

            Level.Instance.IgnoreMouse = false;

            _tutorialQueue.Remove(_currentTutorial);
        }

        _tutorialOpened = false;

        _dispatcherWindow.SetActive(false);

        _textWindow.SetActive(false);

        _arrow.SetActive(false);

        // Removing the entry from the delayed list lets OpenDelayedTutorial's loop end once that
        // list is empty.
        if(_tutorialsDelayed.Contains(_currentTutorial))
            _tutorialsDelayed.Remove(_currentTutorial);

        _currentTutorial = null;

        // Chains to the next queued tutorial right away.
        if(_tutorialQueue.Count>0)
            OpenTutorial(_tutorialQueue[0]);
    }

    /// <summary>
    /// Places the arrow at the top-right corner of the target's sprite with a 0.2 margin. An object
    /// at (1, 2) with a 2 by 1 sprite puts it at (2.2, 2.7). If the arrow's right edge in canvas
    /// units passes half the canvas width, the arrow is turned 90 degrees and moved to the left
    /// corner, which gives x = -0.2.
    /// </summary>
    private void GetArrowPosition(TagCollection tag)
    {
        var levelObject = Level.Instance.GetLevelObjectByTags(tag);

        Vector3 size = GetSizeImage(levelObject);

        Vector3 position  = levelObject.transform.position;

        float winWidth = _canvas.rect.width / 2;

        Vector3 arrowPosition = Vector3.zero;

        arrowPosition.y = position.y +  size.y / 2 + 0.2f;

        arrowPosition.x = position.x + size.x / 2 + 0.2f;

        _arrow.transform.position = arrowPosition;

        RectTransform rt = _arrow.GetComponent<RectTransform>();

        float arrowRightEdgeX = rt.anchoredPosition.x + rt.rect.width / 2;

        if (arrowRightEdgeX <= winWidth)
            return;

        _arrow.GetComponent<RectTransform>().Rotate(new Vector3(0, 0, 90));

        arrowPosition.x = position.x - size.x / 2 - 0.2f;

        _arrow.transform.position = arrowPosition;
    }

    private void GetWindowPosition(TagCollection tag)
    {
        var levelObject = Level.Instance.GetLevelObjectByTags(tag);

        var rt = _arrow.GetComponent<RectTransform>();

        float winHeigth = _canvas.rect.height / 2;

        var arrowPositionY = rt.anchoredPosition.y;

        // An arrow in the upper half pushes the text box down 2 units from the spot OpenTutorial
        // reset it to, so (0, 0.5) becomes (0, -1.5).
        if (arrowPositionY > 0)
        {
            _textWindow.transform.position += new Vector3(0f, -2f, 0f);
        }
    }

    private void OpenTutorial(LevelTutorial tutorial)
    {
        if (!_showTutorial)
            return;

        if (_tutorialOpened)
            return;

        _tutorialOpened = true;

        if (_currentTutorial != null)
            return;

        _currentTutorial = tutorial;

        // A tutorial with tags needs its target object. If that object is missing, the open is
        // dropped and the state is reset so the next open can go ahead.
        if (tutorial.Tag.Count != 0)
        {
            var navTargetObject = Level.Instance.GetLevelObjectByTags(tutorial.Tag);

            if (navTargetObject == null)
            {
                _currentTutorial = null;

                _tutorialOpened = false;

                return;
            }

            if (navTargetObject.CurrentState.Tasks.Count == 0)
            {
                return;
            }

            var assignTasks = navTargetObject.CurrentState.Tasks.FindAll(task => task.IsTaskAvailable());

            // With no available task, the tutorial is delayed the first time and the retry
            // coroutine is restarted. If it is already delayed, the state is only reset, and the
            // running coroutine tries again next frame.
            if (assignTasks.Count == 0)
            {
                if (_tutorialsDelayed.Contains(tutorial))
                {
                    _currentTutorial = null;

                    _tutorialOpened = false;

                    return;
                }

                Debug.Log(_tutorialsDelayed.Count);

                _tutorialsDelayed.Add(_currentTutorial);

                _currentTutorial = null;

                _tutorialOpened = false;

                if (_openDelayedTutorialCoroutine != null)
                    StopCoroutine(_openDelayedTutorialCoroutine);

                _openDelayedTutorialCoroutine = StartCoroutine(OpenDelayedTutorial());

                return;
            }
        }

        switch (tutorial.TutorialType)
        {
            case LevelTutorial.TypeOftutorial.Dispatcher:
            {
                _dispatcherWindow.SetActive(true);

                _dispatcherText.text = LocalizationManager.Instance.GetString(tutorial.TextKey);

                // Level mouse input stays blocked until CloseTutorial gives it back.
                Level.Instance.IgnoreMouse = true;

                break;
            }
            case LevelTutorial.TypeOftutorial.WithArrow:
            {
                _arrow.SetActive(true);

                // Resetting the rotation first stops the 90-degree turn from GetArrowPosition
                // building up across tutorials.
                _arrow.GetComponent<RectTransform>().localRotation = Quaternion.identity;

                // The text box goes back to a fixed spot first, so the shift in GetWindowPosition
                // never builds up.
                _textWindow.transform.position = new Vector3(0, 0.5f, 0);

                GetArrowPosition(tutorial.Tag);
                
                GetWindowPosition(tutorial.Tag);

                _textWindow.SetActive(true);

                // Literal backslash-n sequences in the localized text become real line breaks.
                _tutorialText.text = LocalizationManager.Instance.GetString(tutorial.TextKey).Replace("\\n", Environment.NewLine);

                break;
            }
            case LevelTutorial.TypeOftutorial.WithoutArrow:
            {
                _textWindow.SetActive(true);

                // OnLevelMouseEvent closes this type on the next mouse down, and the coloured
                // localized line below the text tells the player so.
                _tutorialText.text = LocalizationManager.Instance.GetString(tutorial.TextKey)
                                   + "\n" + string.Format("<color=#2BA695FF>{0}</color>", 
                                       LocalizationManager.Instance.GetString("ClickToContinue"));

                break;
            }
        }
    }

    /// <summary>
    /// At the end of each frame while tutorials are delayed, it retries the first one whenever
    /// nothing is shown. A retry that still finds no available task only resets the state, so the
    /// loop goes on until CloseTutorial empties the list.
    /// </summary>
    private IEnumerator OpenDelayedTutorial()
    {
        while (_tutorialsDelayed.Count>0)
        {
            yield return new WaitForEndOfFrame();

            if (_currentTutorial == null)
            {
                if(_tutorialsDelayed.Count>0)
                    OpenTutorial(_tutorialsDelayed.First());
            }
        }
    }

    /// <summary>
    /// Returns the sprite bounds of the first child named "Image", in the sprite's own units
    /// without transform scale. If there is no such child it returns zero, so the arrow sits 0.2
    /// from the object's own position.
    /// </summary>
    private Vector3 GetSizeImage(LevelObject levelObject)
    {
        for (int i = 0; i < levelObject.transform.childCount; i++)
        {
            if (levelObject.transform.GetChild(i).name == "Image")
            {
                var child = levelObject.transform.GetChild(i);
                
                return child.GetComponent<SpriteRenderer>().sprite.bounds.size;
            }
        }
        
        return Vector3.zero;
    }
}
