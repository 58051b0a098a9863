/*
 * Shows a sequence of comic frames with localized text lines, either as soon as a level scene
 * starts or after it is won. On Start, GetComics collects the frames whose scene matches the
 * current story scene, or the global map while the prologue is unplayed, and shows the first one
 * at once if it is a before-level frame. After-level frames wait for a LevelComplete event, or for
 * the end dialog's window to close when the dialog controller has one. DialogCounter steps through
 * lines and frames with a text fade, and CloseComics hides the window and dispatches a window
 * Close event. The frame and line indices are shared by DialogCounter, ShowNextFrame and both fade
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RescueTeam;
using RescueTeam.Level.Dialog;
using RescueTeam.Level.GlobalMap;
using RescueTeam.Level.Win;
using RescueTeam.Profiles;
using Belmera.Common;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One comic frame: the scene it belongs to, whether it plays before that level rather than after,
/// the frame sprite and the localization keys of its text lines, which are shown one at a time.
/// </summary>
[System.Serializable]
public class LevelComics
{
    [SerializeField] private bool _beforeLevel;
    [SerializeField] private SceneField _level;
    [SerializeField] private Sprite _frame;
    /// <summary>
    /// Must hold at least one key, because ShowFirstFrame and ShowNextFrame read the key at index 0
    /// directly.
    /// </summary>
    [SerializeField] private List<string> _dialogKeys;

    private bool _beenShown;

    public bool BeforeLevel => _beforeLevel;

    public SceneField Level => _level;

    public Sprite Frame => _frame;
    
    public List<string> DialogKeys => _dialogKeys;

    public bool BeenShown => _beenShown;
}

/// <summary>
/// Scene singleton that owns the comic window. The frame and line indices only move forward, and
/// showing the first frame does not reset them.
/// </summary>
public class ComicsController : SceneSingleton<ComicsController>, ArtController
{
    [SerializeField] private GameObject _comicsWindow;
    [SerializeField] private Image _comicsImage;
    [SerializeField] private Text _comicsText;

    /// <summary>
    /// Every configured frame for every level; GetComics copies the matching ones into
    /// _currentComics in this list's order.
    /// </summary>
    [SerializeField] private List<LevelComics> _comics;

    private List<LevelComics> _currentComics;
    /// <summary>
    /// Index into _currentComics of the frame on screen; once it reaches Count the sequence is over
    /// and DialogCounter ignores further calls.
    /// </summary>
    private int _frameIndex;
    /// <summary>
    /// Index of the current text line within the frame; it goes back to 0 when the next frame is
    /// shown.
    /// </summary>
    private int _dialogIndex;
    /// <summary>
    /// Set by GetComics from the first matched frame; true means the sequence already ran at scene
    /// start, so ShowAfterLevelComics does nothing.
    /// </summary>
    private bool _beforeLevel;
    private SceneField _nextScene;
    /// <summary>
    /// Handle of whichever fade step is running; each step stores the next one here, so CloseComics
    /// always stops the live one.
    /// </summary>
    private Coroutine _fadeCoroutine;

    public List<LevelComics> CurrentComics => _currentComics;

    protected override void Init()
    {
        _currentComics = new List<LevelComics>();
        _dialogIndex = 0;
        _frameIndex = 0;
        // Both listeners are removed again in OnDestroy.
        EventManager.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
        EventManager.Instance.AddEventListener<WindowEvent>(OnWindowEvent);
    }

    private void OnWindowEvent(WindowEvent windowEvent)
    {
        // Only a dialog window closing counts; after-level comics wait for the end dialog when
        // there is one, and without them the win starts once it closes.
        if (windowEvent.EventSubtype != WindowEventType.Close || !(windowEvent.Target is DialogController))
        {
            return;
        }

        if (!SceneSingleton<DialogController>.Instance.isShowedDialogEnd())
        {
            return;
        }

        if (IsShowBeforeLevel())
        {
            LevelCompliteWindow.Instance.StartLevelWin();
            return;
        }

        ShowAfterLevelComics();
    }

    public bool IsShowBeforeLevel()
    {
        // Having no comics also counts as the before-level case, so OnWindowEvent starts the level
        // win directly instead of waiting for comics.
        return _currentComics.Count == 0 || _currentComics.First().BeforeLevel;
    }

    private void OnLevelEvent(LevelEvent levelEvent)
    {
        if (levelEvent.EventSubtype != LevelEventType.LevelComplete)
        {
            return;
        }

        // When an end dialog is pending, the comics wait for that dialog's window to close and are
        // shown from OnWindowEvent instead.
        if (SceneSingleton<DialogController>.Instance.ShowDialogAtEnd)
        {
            return;
        }
        
        ShowAfterLevelComics();
    }

    private void Start()
    {
        GetComics();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        EventManager eventManager = EventManager.Instance;
        
        if (eventManager != null)
        {
            eventManager.RemoveEventListener<LevelEvent>(OnLevelEvent);
        }

        eventManager = EventManager.Instance;
        
        if (eventManager == null)
        {
            return;
        }

        eventManager.RemoveEventListener<WindowEvent>(OnWindowEvent);
    }

    private void GetComics()
    {
        // Falls back to the global map name when no story scene is set.
        string levelName = StoryLineManager.Instance.CurrentScene?.SceneName ?? "MapGlobalScene";

        // On the global map the prologue frames are matched only until CloseComics marks the
        // prologue as played; after that nothing is collected and the window stays shut.
        if (SceneManager.GetActiveScene().name == "MapGlobalScene")
        {
            if (ProfileManager.Instance.GetActiveProfile<PlayerProfile>().IsPlayedPrologue())
            {
                return;
            }

            levelName = "MapGlobalScene";
        }

        foreach (var comic in _comics)
        {
            if (comic.Level.SceneName == levelName)
            {
                _currentComics.Add(comic);
            }
        }

        if (_currentComics.Count == 0)
        {
            return;
        }
        
        // Only the first matched frame's flag decides the timing; all matched frames then play as
        // one sequence.
        if (_currentComics[0].BeforeLevel)
        {
            ShowFirstFrame();
            _beforeLevel = true;
        }
        else
        {
            _beforeLevel = false;
        }
    }

    public void ShowAfterLevelComics()
    {
        if (_beforeLevel || _currentComics.Count == 0)
        {
            return;
        }
        
        _comicsWindow.SetActive(true);
        ShowFirstFrame();
    }
    
    public void CloseComics()
    {
        // Stops the fade chain so it no longer writes to the text after the window is hidden.
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
        }
        
        _comicsWindow.SetActive(false);

        // The target is this controller, so OnWindowEvent, which reacts only to DialogController
        // targets, ignores this event.
        EventManager.Instance.DispatchEvent(new WindowEvent(WindowEventType.Close, this));

        if (SceneManager.GetActiveScene().name == "MapGlobalScene")
        {
            ProfileManager.Instance.GetActiveProfile<PlayerProfile>().SetPlayedPrologue();
        }
    }

    private void ShowFirstFrame()
    {
        _comicsWindow.SetActive(true);
            
        _comicsImage.sprite = _currentComics[0].Frame;
        _comicsText.text = LocalizationManager.Instance.GetString(_currentComics[0].DialogKeys[0]);
    }

    public void DialogCounter()
    {
        // Ignores clicks once the last frame has been passed.
        if (_frameIndex >= _currentComics.Count)
        {
            return;
        }
        
        _dialogIndex++;
            
        if (_dialogIndex >= _currentComics[_frameIndex].DialogKeys.Count)
        {
            _dialogIndex = 0;
            ShowNextFrame();
        }
        else
        {
            // Fades out over 0.1 s; FadeTextToFullAlpha then puts in the line at the new index and
            // fades it in over 0.5 s.
            _fadeCoroutine = StartCoroutine(FadeTextToZeroAlpha(0.1F));
        }
    }

    private void ShowNextFrame()
    {
        _frameIndex++;
        
        if (_frameIndex >= _currentComics.Count)
        {
            CloseComics();
        }
        else
        {
            _comicsImage.sprite = _currentComics[_frameIndex].Frame;
            _comicsText.text = LocalizationManager.Instance.GetString(_currentComics[_frameIndex].DialogKeys[_dialogIndex]);
            
            // A fade time of 0 makes the first step subtract an infinite or NaN amount, so the
            // fade-out ends after one frame and the new frame's first line, already set above,
            // fades in.
            _fadeCoroutine = StartCoroutine(FadeTextToZeroAlpha(0F));
        }
    }
    
    private IEnumerator FadeTextToZeroAlpha(float fadeTime)
    {
        // Starts from full opacity even if an earlier fade was cut off partway.
        _comicsText.color = new Color(_comicsText.color.r, _comicsText.color.g, _comicsText.color.b, 1);
			
        while (_comicsText.color.a > 0.0f)
        {
            _comicsText.color = 
                new Color(_comicsText.color.r, _comicsText.color.g, _comicsText.color.b, 
                    _comicsText.color.a - Time.deltaTime / fadeTime);
            yield return null;
        }

        // Replaces the handle so that CloseComics stops the fade-in rather than the finished
        // fade-out.
        _fadeCoroutine = StartCoroutine(FadeTextToFullAlpha(0.5F));
    }

    private IEnumerator FadeTextToFullAlpha(float fadeTime)
    {
        _comicsText.color = 
            new Color(_comicsText.color.r, _comicsText.color.g, _comicsText.color.b, 0);

        // The text is read at the start of the fade-in, so it changes while the text is invisible.
        _comicsText.text = LocalizationManager.Instance.GetString(_currentComics[_frameIndex].DialogKeys[_dialogIndex]);
        while (_comicsText.color.a < 1.0f)
        {
            _comicsText.color = 
                new Color(_comicsText.color.r, _comicsText.color.g, _comicsText.color.b, 
                    _comicsText.color.a + (Time.deltaTime / fadeTime));
            yield return null;
        }
    }
}
