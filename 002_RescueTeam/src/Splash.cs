/*
 * Shows a series of splash images from streaming assets, then switches to the next scene. Awake
 * renames the window and reads a semicolon-separated config holding an image name, a duration and
 * a stretch flag on each line. LoadSplashes loads every image, then ShowNextSplash takes and shows
 * them one at a time. The chain continues only when OnDisappear is called after each Disappear
 * animation. A click stops the current timer and plays Disappear early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Belmera.Common.Localization;
using Belmera.Common.SceneManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

public class Splash : MonoBehaviour
{
    [SerializeField]
    private SceneField NextScene;

    [SerializeField]
    private Image Logo;

    private List<SplashImage> Splashes;
    private Animator Animator;
    private Coroutine Coroutine;

    public void Awake()
    {
        ScreensizeManager.SetWindowTitle(SceneSingleton<LocalizationManager>.Instance.GetString("window_name"));
        Animator = GetComponent<Animator>();
        Splashes = new List<SplashImage>();

        string configFilePath = Path.Combine(Path.Combine(Application.streamingAssetsPath, "Splash"), "config.csv");

        var configFileLines = File.ReadAllLines(configFilePath);

        foreach (var configFileLine in configFileLines)
        {
            // Blank lines and lines starting with '#' are skipped; a line such as
            // logo.png;2.5;true becomes one splash.
            if (configFileLine.Length == 0 || configFileLine[0] == '#') continue;

            // A line with fewer than three fields, or an unparsable duration or flag, throws and
            // stops Awake.
            var values = configFileLine.Split(';');

            var splash = new SplashImage();

            splash.ImageName = values[0];
            // Parsed with the invariant culture, as the shipped config writes a dot whatever the
            // system locale.
            splash.Duration = float.Parse(values[1], CultureInfo.InvariantCulture);
            splash.Stretch = bool.Parse(values[2]);

            Splashes.Add(splash);
        }

        StartCoroutine(this.LoadSplashes(Splashes));
    }

    public void MouseDown()
    {
        // Coroutine stays null until every image has loaded, so clicks during loading do nothing.
        if (Coroutine != null)
        {
            StopCoroutine(Coroutine);
            Animator.Play("Disappear");
        }
    }

    private IEnumerator LoadSplashes(List<SplashImage> splashes)
    {
        foreach (var splash in splashes)
        {
            var localFile = new WWW("file://" + Path.Combine(Application.streamingAssetsPath, "Splash/" + splash.ImageName));

            yield return localFile;

            var texture = localFile.texture;

            // The pivot Vector2.zero puts the sprite's origin at its bottom-left corner.
            splash.Image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            localFile.Dispose();
        }

        Coroutine = StartCoroutine(ShowNextSplash());
    }

    private IEnumerator ShowNextSplash()
    {
        if (Splashes.Count > 0)
        {
            SplashImage splash = Splashes[0];
            // Removing the first entry uses the list as a queue; an empty list goes straight to
            // the scene switch.
            Splashes.RemoveAt(0);

            Logo.sprite = splash.Image;

            // Stretched images fill this object's rect; the others keep their pixel size.
            if (splash.Stretch)
            {
                this.Logo.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (transform as RectTransform).rect.width);
                this.Logo.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (transform as RectTransform).rect.height);
            }
            else
            {
                this.Logo.SetNativeSize();
            }

            Animator.Play("Appear");
            // The image stays fully shown for its configured duration before fading out.
            yield return new WaitForSeconds(splash.Duration);
            Animator.Play("Disappear");
        }
        else
        {
            SceneSingleton<SceneSwitcher>.Instance.SwitchScene((string)NextScene);
            // Deactivating the object ends the splash so no further clicks or animations act on
            // it.
            gameObject.SetActive(false);
        }
    }

    private void OnDisappear()
    {
        Coroutine = StartCoroutine(ShowNextSplash());
    }
}

public class SplashImage
{
    public string ImageName;
    public float Duration;
    public Sprite Image;
    public bool Stretch;
}
