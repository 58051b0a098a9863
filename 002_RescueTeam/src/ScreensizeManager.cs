/*
 * Picks the game's resolution and aspect ratio at startup and publishes them through static fields
 * that other code, such as CameraFitter, reads. A persistent instance runs a coroutine that, after
 * two fixed resolution changes, either goes fullscreen at the monitor's height with a ratio
 * clamped between 4:3 and 16:9, or opens a centred window at most 768 pixels tall. Window moves
 * and title changes use user32 calls that find the window by the stored title, so windowName must
 * match the window's current text.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using RescueTeam.Profiles;
using Belmera.Common.Localization;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

public class ScreensizeManager : MonoBehaviour
{
    /// <summary>
    /// FactAspectRatio holds the monitor's ratio, or the clamped ratio in windowed mode;
    /// TargetAspectRatio is that ratio clamped to between 4:3 and 16:9.
    /// </summary>
    public static float FactAspectRatio = 4f / 3;
    public static float TargetAspectRatio = 4f / 3;

    private static int windowWidth;
    private static int windowHeight;
    private static string windowName;
    private static ScreensizeManager Instance;

    [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
    static extern bool SetWindowPos(
        IntPtr hwnd,
        int hWndInsertAfter,
        int x,
        int Y,
        int cx,
        int cy,
        int wFlags);

    [DllImport("user32.dll", EntryPoint = "FindWindow")]
    public static extern IntPtr FindWindow(string className, string windowName);

    [DllImport("user32.dll", EntryPoint = "SetWindowText", CharSet = CharSet.Unicode)]
    public static extern bool SetWindowText(IntPtr hwnd, string lpString);

    public static void CheckScreenSize()
    {
        // Does nothing until an instance has run Awake.
        if (Instance != null)
        {
            Instance.StartCoroutine(Instance.DoCheckScreenSize());
        }
    }

    public static void SetPosition(int x, int y, int resX = 0, int resY = 0)
    {
        IntPtr MainHandlePtr = FindWindow(null, windowName);

        // Passing 1, SWP_NOSIZE, when either size is zero keeps the current window size and only
        // moves it.
        SetWindowPos(MainHandlePtr, 0, x, y, resX, resY, resX * resY == 0 ? 1 : 0);
    }

    public static void SetWindowTitle(string title)
    {
        SetWindowText(FindWindow(null, windowName), title);
        // Stored after the rename so later FindWindow lookups search for the new text.
        windowName = title;
    }

    private IEnumerator DoCheckScreenSize(bool next = false)
    {
        WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.1f);

        Screen.SetResolution(1024, 768, false);
        yield return wait;

        Screen.SetResolution(2732, 1536, true);
        yield return wait;

        // A null profile compares unequal to false, so it takes the fullscreen branch.
        if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>()?.Fullscreen != false)
        {
            ScreensizeManager.FactAspectRatio = Screen.currentResolution.width / (float)Screen.currentResolution.height;
            // A 2560x1080 monitor gives 2.37, clamped to 1.778, so the resolution becomes
            // 1920x1080.
            ScreensizeManager.TargetAspectRatio = Mathf.Clamp(ScreensizeManager.FactAspectRatio, 4f / 3, 16f / 9);

            Screen.SetResolution((int)(Screen.currentResolution.height * ScreensizeManager.TargetAspectRatio), Screen.currentResolution.height, true);
        }
        else
        {
            // On a 1920x1080 monitor this is min(768, 880) = 768, and the width becomes 1365 at
            // 16:9.
            windowHeight = Mathf.Min(768, Screen.currentResolution.height - 200);
            ScreensizeManager.FactAspectRatio = Screen.currentResolution.width / (float)Screen.currentResolution.height;
            ScreensizeManager.TargetAspectRatio = Mathf.Clamp(ScreensizeManager.FactAspectRatio, 4f / 3, 16f / 9);
            // Setting the fact ratio to the target ratio means CameraFitter adds no letterbox in
            // windowed mode.
            ScreensizeManager.FactAspectRatio = ScreensizeManager.TargetAspectRatio;
            windowWidth = (int)(windowHeight * ScreensizeManager.TargetAspectRatio);

            Screen.SetResolution(windowWidth, windowHeight, false);
        }

        yield return wait;

        // Centres the window; a null profile counts as fullscreen here too, as in the check above.
        if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>()?.Fullscreen == false)
        {
            SetPosition((Screen.currentResolution.width - windowWidth) / 2, (Screen.currentResolution.height - windowHeight) / 2);
        }

        if (next)
        {
            // Only the startup run from Awake moves on to the splash scene; CheckScreenSize reruns
            // the sizing without switching.
            SceneSingleton<SceneSwitcher>.Instance.SwitchScene("Splash");
        }
    }

    public void Awake()
    {
        windowName = Application.productName;

        Instance = this;

        // Passing the component keeps its whole game object alive across scene loads.
        DontDestroyOnLoad(this);

        StartCoroutine(DoCheckScreenSize(true));
    }
}
