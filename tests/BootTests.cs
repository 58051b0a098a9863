/*
 * Boot tests in two styles: two of them start the example program as a child process and check its
 * exit code and console output, and the rest build objects in process and most of them run
 * simulated frames until a condition holds. The child gets the test's data folder through
 * XDG_CONFIG_HOME. In-process tests give components their fields through Engine.Set while the
 * objects are still inactive, then activate them. Culture, streaming-assets path and system
 * language are changed only inside try blocks whose finally puts them back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.SceneManagement;
using Belmera.Common.UI;
using RescueTeam.Profiles;
using RescueTeam.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace RescueTeam.Tests
{
    public class BootTests : TestBase
    {
        /// <summary>Runs the start example as the README does, with this test's profiles folder.</summary>
        private (int ExitCode, string Output) StartGame()
        {
            var start = new ProcessStartInfo("dotnet", "Example.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.Environment["XDG_CONFIG_HOME"] = DataFolder;
            using (var process = Process.Start(start))
            {
                // Standard output is read asynchronously while standard error is drained on this
                // thread, because reading both to the end one after the other can block if the
                // child fills the unread pipe and waits.
                var output = process.StandardOutput.ReadToEndAsync();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output.Result);
            }
        }

        [Fact]
        public void TheStartRunsTheChainToTheMainMenu()
        {
            var (exitCode, output) = StartGame();

            Assert.Equal(0, exitCode);
            var order = new[] { "Scene 'ScreenSizeManager' is active", "splash shows a 512x256", "splash shows a 1024x768",
                "Scene 'Loader' is active", "Scene 'MainMenu' is active; window 'Rescue Team' at (0, 0)", "window event Close from Preloader",
                "Main menu is up: its first window asks for a player name." };
            // Each search starts at the previous match, so the steps must appear in this order; if
            // the Loader line came before the splash lines, IndexOf from the splash match would
            // return -1 and the assert would fail.
            var at = 0;
            foreach (var step in order)
            {
                at = output.IndexOf(step, at, StringComparison.Ordinal);
                Assert.True(at >= 0, step + " missing from:\n" + output);
            }
        }

        [Fact]
        public void ASecondStartWhileTheLockIsHeldQuits()
        {
            var lockFile = Path.Combine(ProfileManager.Instance.ProfilesPath, "unique.tmp");
            // The lock file is held with FileShare.None for the whole child run, so the child
            // cannot open it.
            using (File.Open(lockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                var (exitCode, output) = StartGame();

                // Exit code 3 is the expected refusal, and it must come before any scene starts.
                Assert.Equal(3, exitCode);
                Assert.DoesNotContain("Scene 'ScreenSizeManager'", output);
            }
        }

        [Fact]
        public void SplashShowsEachImageForItsDurationAndAClickSkipsOne()
        {
            var go = Inactive("Splash", typeof(RectTransform), typeof(Animator));
            var animator = go.GetComponent<Animator>();
            // Two states of 0.5 s each, and an OnDisappear event at the end of Disappear.
            animator.AddState("Appear", 0.5f);
            animator.AddState("Disappear", 0.5f);
            animator.AddEvent("Disappear", 1f, "OnDisappear");
            var logo = new GameObject("Logo").AddComponent<Image>();
            var splash = go.AddComponent<global::Splash>();
            Engine.Set(splash, "NextScene", SceneName("Next"));
            Engine.Set(splash, "Logo", logo);
            // The config is read alike under a locale with a decimal comma.
            var culture = CultureInfo.CurrentCulture;
            // Only activation runs under the German culture, and finally restores the previous
            // culture even if activation throws.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                go.SetActive(true);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var shown = new List<(int Width, float Time)>();
            Engine.RunUntil(() =>
            {
                // An entry is added only when the shown width changes, so the images are told
                // apart by width (512, then 1024). The loop stops at two entries or after 10 s.
                if (logo.sprite != null && (shown.Count == 0 || shown[shown.Count - 1].Width != logo.sprite.texture.width))
                    shown.Add((logo.sprite.texture.width, Time.time));
                return shown.Count == 2;
            }, 10);
            // The first image (2.5 s) is followed, after its Disappear animation, by the second.
            Assert.Equal(new[] { 512, 1024 }, shown.ConvertAll(s => s.Width));
            // 2.5 s of display plus the 0.5 s Disappear state gives 3.0 s, with room for frame
            // steps.
            Assert.InRange(shown[1].Time - shown[0].Time, 2.9f, 3.2f);

            Engine.RunSeconds(0.5f);
            // The click comes half a second into the second image, and the Next scene must be
            // active within 1.5 s of it.
            splash.MouseDown();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Next", 1.5f));
        }

        [Fact]
        public void SceneSwitchReportsProgressAndTheLoadingScreenClosesAfterIt()
        {
            var preloader = Inactive("Preloader", typeof(Preloader)).GetComponent<Preloader>();
            var progress = new GameObject("Progress").AddComponent<Image>();
            Engine.Set(preloader, "_portrait", new GameObject("Portrait").AddComponent<Image>());
            Engine.Set(preloader, "_progress", progress);
            Engine.Set(preloader, "_logos", new List<Sprite> { Picture("logo") });
            preloader.gameObject.SetActive(true);
            var heard = LevelKit.Heard<SceneSwitcherEvent>();
            var closed = false;
            // A Close WindowEvent that targets this preloader marks the end of the loading screen.
            EventManager.Instance.AddEventListener<WindowEvent>(e => closed |= e.EventSubtype == WindowEventType.Close && ReferenceEquals(e.Target, preloader));

            SceneSwitcher.Instance.SwitchScene("Menu");
            // The loading screen must be shown in the same call that starts the switch.
            Assert.True(preloader.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => closed, 10));

            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(SceneSwitcherEventType.SceneSwitchingStarted, heard[0].EventSubtype);
            Assert.Equal(SceneSwitcherEventType.SceneSwitchingComplete, heard[heard.Count - 1].EventSubtype);
            var reports = heard.FindAll(e => e.EventSubtype == SceneSwitcherEventType.SceneSwitchingProgress);
            Assert.NotEmpty(reports);
            Assert.All(reports, e => Assert.InRange(e.Progress, 0.1f, 0.9f + 0.1f));
            Assert.True(progress.fillAmount >= 1);
            Assert.False(preloader.gameObject.activeSelf);

            SceneSwitcher.Instance.SwitchScene("Map");
            Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Map", 5);
            // An empty name must lead back to the previous scene, here from Map to Menu.
            SceneSwitcher.Instance.SwitchScene("");
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Menu", 5));
        }

        [Fact]
        public void StringsAndImagesComeFromTheSystemLanguageElseDefault()
        {
            var assets = Path.Combine(DataFolder, "StreamingAssets");
            var streamingAssets = Application.streamingAssetsPath;
            var language = Application.systemLanguage;
            try
            {
                Directory.CreateDirectory(Path.Combine(assets, "Localization", "German"));
                Directory.CreateDirectory(Path.Combine(assets, "Localization", "Default"));
                // The German file writes a backslash followed by n, which the text must show as a
                // real line break. button.png is copied from the real streaming assets and must
                // load 512 pixels wide.
                File.WriteAllText(Path.Combine(assets, "Localization", "German", "locale.csv"), "[Play];Spielen\n[Exit];Ende\\nJetzt\n");
                File.WriteAllText(Path.Combine(assets, "Localization", "Default", "locale.csv"), "[Play];Play\n");
                File.Copy(Path.Combine(streamingAssets, "Splash", "publisher.png"), Path.Combine(assets, "Localization", "German", "button.png"));
                Application.streamingAssetsPath = assets;
                Application.systemLanguage = SystemLanguage.German;
                var onLoad = new List<string>();
                EventManager.Instance.AddEventListener<LocalizationEvent>(e =>
                {
                    // [Play] is recorded at each StringsLoaded event, so the test can require
                    // exactly one load with the German string already in place.
                    if (e.EventSubtype == LocalizationEventType.StringsLoaded) onLoad.Add(LocalizationManager.Instance.GetString("[Play]"));
                });

                var text = Inactive("Exit", typeof(LocalizedText));
                Engine.Set(text.GetComponent<LocalizedText>(), "_localizationKey", "[Exit]");
                text.SetActive(true);
                var image = Inactive("Image", typeof(LocalizedImage));
                Engine.Set(image.GetComponent<LocalizedImage>(), "_localizationImageName", "button.png");
                image.SetActive(true);
                var button = Inactive("Button", typeof(Button), typeof(LocalizedButton));
                foreach (var field in new[] { "_localizationButtonHighlightedName", "_localizationButtonPressedName", "_localizationButtonDisableName" })
                    Engine.Set(button.GetComponent<LocalizedButton>(), field, "button.png");
                button.SetActive(true);
                Engine.Run(5);

                Assert.Equal(new[] { "Spielen" }, onLoad);
                Assert.Equal("Spielen", LocalizationManager.Instance.GetString("[Play]"));
                Assert.Equal("[Missing]", LocalizationManager.Instance.GetString("[Missing]"));
                Assert.Equal("Ende\nJetzt", text.GetComponent<Text>().text);
                Assert.Equal(512, image.GetComponent<Image>().sprite.texture.width);
                Assert.Equal(512, button.GetComponent<Button>().spriteState.pressedSprite.texture.width);

                // After Engine.Reset there is no Japanese folder, so [Play] must come from the
                // Default file.
                Engine.Reset();
                Application.systemLanguage = SystemLanguage.Japanese;
                Assert.Equal("Play", LocalizationManager.Instance.GetString("[Play]"));
            }
            finally
            {
                Application.streamingAssetsPath = streamingAssets;
                Application.systemLanguage = language;
            }
        }

        [Fact]
        public void EditorLookupsFindNothingWithoutALocaleFile()
        {
            var streamingAssets = Application.streamingAssetsPath;
            try
            {
                // With no locale file under the data folder, the editor lookup gives an empty
                // string where the runtime lookup gives back the key, and it gives no image.
                Application.streamingAssetsPath = DataFolder;
                Assert.Equal("", LocalizationManager.GetStringInEditor("[Play]"));
                Assert.Null(LocalizationManager.GetImageInEditor("button.png"));
            }
            finally
            {
                Application.streamingAssetsPath = streamingAssets;
            }
        }
    }
}
