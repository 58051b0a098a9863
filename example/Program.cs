/*
 * Starts the game through Engine: each scene name that is loaded is mapped to a builder that
 * creates that scene's objects, with their serialized fields set through Engine.Set before
 * activation. The main loop then runs frames until the loading screen has closed and the main
 * menu's current window is active at full scale. Scene switch and window events are logged as they
 * arrive, as is each new sprite the splash logo shows. The return value gives the outcome: 0 when
 * the menu is reached, 1 on timeout and 3 when the game asked to quit.
 */
using System;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Common.SceneManagement;
using Belmera.Utils;
using RescueTeam;
using RescueTeam.PlayerManager;
using RescueTeam.Splash;
using RescueTeam.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity's part of the start: loads the first scene, builds the objects of each scene the game switches to with the
/// game's own components and the serialized fields a scene would hold, and runs frames until the main menu is up.
/// </summary>
public static class Program
{
    /// <summary>
    /// Limit passed to Engine.RunUntil; the failure message reports it in seconds.
    /// </summary>
    private const float TimeLimit = 120f;

    /// <summary>
    /// Keyed by the name passed to SceneManager.LoadScene; a name missing here makes the builder
    /// callback throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>
    {
        ["Boot"] = () => Scene("KillManager", typeof(KillManager)).SetActive(true),
        ["ScreenSizeManager"] = () => Scene("ScreensizeManager", typeof(ScreensizeManager)).SetActive(true),
        ["Splash"] = BuildSplash,
        ["Loader"] = BuildLoader,
        ["MainMenu"] = BuildMainMenu
    };

    private static Image _logo;
    private static GameObject _firstPlayerWindow;
    /// <summary>
    /// Set by the first window event that targets the Preloader, and never cleared.
    /// </summary>
    private static bool _loadingScreenClosed;

    public static int Main()
    {
        // The builder is installed before the first LoadScene, so the Boot scene's objects are
        // built by it.
        Engine.SceneBuilder = name =>
        {
            Console.WriteLine($"Scene '{name}' builds its objects");
            Scenes[name]();
        };
        SceneManager.LoadScene("Boot");
        EventManager.Instance.AddEventListener<SceneSwitcherEvent>(OnSceneSwitcherEvent);
        EventManager.Instance.AddEventListener<WindowEvent>(OnWindowEvent);

        Sprite shown = null;
        // The predicate runs each frame. It logs the logo's sprite once per change and becomes
        // true when the preloader has closed and AnimationWindow's current window is active with a
        // scale of exactly one.
        bool menuUp = Engine.RunUntil(() =>
        {
            if (_logo != null && _logo.sprite != shown && _logo.sprite != null)
            {
                shown = _logo.sprite;
                Console.WriteLine($"  splash shows a {shown.texture.width}x{shown.texture.height} image at {Time.time:F1} s");
            }
            var window = AnimationWindow.Instance?.CurrentWindow;
            return _loadingScreenClosed && window != null && window.activeInHierarchy && window.transform.localScale == Vector3.one;
        }, TimeLimit);

        // A quit request ends the run without the menu and is reported as code 3, ahead of the
        // timeout check.
        if (Engine.QuitRequested)
        {
            Console.WriteLine("The game quit: another copy holds the lock file.");
            return 3;
        }
        if (!menuUp)
        {
            Console.WriteLine($"The main menu was not reached within {TimeLimit} s.");
            return 1;
        }
        // This is a reference comparison, true when the menu opened on the first-player window.
        Console.WriteLine(AnimationWindow.Instance.CurrentWindow == _firstPlayerWindow
            ? "Main menu is up: its first window asks for a player name."
            : "Main menu is up.");
        return 0;
    }

    private static void OnSceneSwitcherEvent(SceneSwitcherEvent e)
    {
        if (e.EventSubtype == SceneSwitcherEventType.SceneSwitchingStarted)
            Console.WriteLine($"Switching scene from '{SceneManager.GetActiveScene().name}'");
        else if (e.EventSubtype == SceneSwitcherEventType.SceneSwitchingComplete)
            Console.WriteLine($"Scene '{SceneManager.GetActiveScene().name}' is active; {Window()}, screen {Screen.width}x{Screen.height}");
    }

    private static void OnWindowEvent(WindowEvent e)
    {
        Console.WriteLine($"  window event {e.EventSubtype} from {e.Target?.GetType().Name ?? "the window stack"} at {Time.time:F1} s");
        // The |= keeps the flag set once any event targets the Preloader.
        _loadingScreenClosed |= e.Target is Preloader;
    }

    /// <summary>The window's title and position, as the user32 stand-in keeps them for ScreensizeManager.</summary>
    private static string Window()
    {
        var title = new char[256];
        var rect = new int[4];
        // FindWindow with no class and no title returns some top-level window. GetWindowRect fills
        // left, top, right and bottom, and only the first two are printed.
        var window = FindWindow(null, null);
        GetWindowTextW(window, title, title.Length);
        GetWindowRect(window, rect);
        // TrimEnd drops the unused zero characters of the 256-character buffer.
        return $"window '{new string(title).TrimEnd('\0')}' at ({rect[0]}, {rect[1]})";
    }

    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindow")]
    private static extern IntPtr FindWindow(string className, string windowName);

    [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int GetWindowTextW(IntPtr hwnd, char[] text, int maxCount);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern int GetWindowRect(IntPtr hwnd, int[] rect);

    /// <summary>
    /// A scene object: built inactive, given its fields, then activated, so Awake sees a whole object as in Unity.
    /// </summary>
    private static GameObject Scene(string name, params Type[] components)
    {
        var go = new GameObject(name);
        // The object is inactive before components are added, so their Awake waits until the
        // caller has set their fields and activates it.
        go.SetActive(false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        var child = new GameObject(name);
        // Passing false keeps the child's local position, rotation and scale as given instead of
        // preserving its world placement.
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }

    private static SceneField SceneName(string name) => Engine.Set(new SceneField(), "_sceneName", name);

    private static Sprite Placeholder(string name)
    {
        // Each call makes its own 4x4 texture, so the two preloader sprites are distinct objects.
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    private static void BuildSplash()
    {
        var splash = Scene("Splash", typeof(RectTransform), typeof(Animator));
        var animator = splash.GetComponent<Animator>();
        // Two half-second states; the event at time 1 of Disappear calls OnDisappear on the
        // object's components.
        animator.AddState("Appear", 0.5f);
        animator.AddState("Disappear", 0.5f);
        animator.AddEvent("Disappear", 1f, "OnDisappear");
        _logo = Child<Image>(splash, "Logo");
        // Both fields are set before SetActive, so Splash's Awake sees NextScene and Logo already
        // filled.
        Engine.Set(splash.AddComponent<Splash>(), "NextScene", SceneName("Loader"));
        Engine.Set(splash.GetComponent<Splash>(), "Logo", _logo);
        splash.SetActive(true);
    }

    private static void BuildLoader()
    {
        var preloader = Scene("Preloader", typeof(Preloader));
        Engine.Set(preloader.GetComponent<Preloader>(), "_portrait", Child<Image>(preloader, "Portrait"));
        Engine.Set(preloader.GetComponent<Preloader>(), "_progress", Child<Image>(preloader, "Progress"));
        Engine.Set(preloader.GetComponent<Preloader>(), "_logos", new List<Sprite> { Placeholder("loading1"), Placeholder("loading2") });
        preloader.SetActive(true);

        var checkScene = Scene("CheckScene", typeof(CheckScene));
        // CheckScene is pointed at the MainMenu scene, whose builder is the last one in the table.
        Engine.Set(checkScene.GetComponent<CheckScene>(), "_mainMenuScene", SceneName("MainMenu"));
        checkScene.SetActive(true);
    }

    private static void BuildMainMenu()
    {
        // AnimationWindow is built and activated before any other object of the menu scene.
        Scene("AnimationWindow", typeof(AnimationWindow)).SetActive(true);

        var mainMenu = Scene("MainMenu");
        Child<Text>(mainMenu, "Greeting").gameObject.AddComponent<PlayerName>();
        // MainMenu and PlayerCorruptedWindow stay inactive and are handed to WindowManager below.
        var corrupted = Scene("PlayerCorruptedWindow");

        _firstPlayerWindow = Scene("FirstPlayerWindow", typeof(FirstPlayer));
        var buttons = Child<Button>(_firstPlayerWindow, "Buttons").gameObject;
        var ok = Child<Button>(_firstPlayerWindow, "Ok").gameObject;
        // The Ok button starts hidden, and FirstPlayer holds it as _btnOk.
        ok.SetActive(false);
        Child<InputField>(_firstPlayerWindow, "Name");
        Engine.Set(_firstPlayerWindow.GetComponent<FirstPlayer>(), "_buttons", buttons);
        Engine.Set(_firstPlayerWindow.GetComponent<FirstPlayer>(), "_btnOk", ok);

        var players = Scene("PlayersWindow", typeof(ToggleGroup), typeof(PlayerManager));
        var playerManager = players.GetComponent<PlayerManager>();
        Engine.Set(playerManager, "_toggleGroup", players.GetComponent<ToggleGroup>());
        Engine.Set(playerManager, "_warningWindow", Child<Text>(players, "Warning").gameObject);
        // Passing true includes inactive children; at this point the only Text under PlayersWindow
        // is Warning's.
        Engine.Set(playerManager, "_warningText", players.GetComponentInChildren<Text>(true));
        Engine.Set(playerManager, "btnCreate", Child<Button>(players, "Create"));
        Engine.Set(playerManager, "btnDelete", Child<Button>(players, "Delete"));
        // A prefab for player entries: a Toggle with a Player component whose _name points at the
        // prefab's own child Text.
        var player = Engine.CreatePrefab("Player", typeof(Toggle));
        Engine.Set(player.AddComponent<Player>(), "_name", Child<Text>(player, "Name"));
        Engine.Set(playerManager, "_player", player);

        var windowManager = Scene("WindowManager", typeof(WindowManager));
        windowManager.GetComponent<WindowManager>()._mainMenu = mainMenu;
        windowManager.GetComponent<WindowManager>()._playerCorruptedWindow = corrupted;
        // WindowManager gets its two windows before activation. The first-player window is
        // activated last, after every object it might look up exists.
        windowManager.SetActive(true);
        _firstPlayerWindow.SetActive(true);
    }
}
