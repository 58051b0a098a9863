/*
 * Runs the menu's scenes end to end on the simulated engine. Each test builds its objects
 * inactive, wires their fields through Set, activates them and steps or runs the engine before
 * checking window, profile and audio state. Scene tests install Engine.SceneBuilder, and
 * LoadBehindTheLoadingScreen then switches scenes while a Preloader covers the change. Settle
 * gives the window stack time to animate between Open and CloseWindow calls. Profiles, events,
 * achievements and windows are reached through the ProfileManager, EventManager,
 * AchievementController and AnimationWindow singletons, so each step sees what earlier steps left
 * in them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Common.SceneManagement;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.BonusActivator;
using Belmera.Game.LevelObject.Components.Runner;
using RescueTeam.Achievements;
using RescueTeam.Level;
using RescueTeam.Menu;
using RescueTeam.Profiles;
using RescueTeam.Sounds;
using RescueTeam.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace RescueTeam.Tests
{
    public class MenuTests : MetaTestBase
    {
        /// <summary>
        /// Assigned only inside BuildMainMenu, so they stay null until a scene load has run the
        /// builder; the tests read them only after LoadBehindTheLoadingScreen returns.
        /// </summary>
        private GameObject _menu, _corrupted;

        /// <summary>Switches to the scene behind the persistent loading screen, as the game does, and waits until that screen closes.</summary>
        private static void LoadBehindTheLoadingScreen(string scene)
        {
            // Built inactive so its portrait, progress and logo fields are in place before Unity
            // runs the component's activation callbacks.
            var preloader = Inactive("Preloader", typeof(Preloader));
            Set(preloader.GetComponent<Preloader>(), ("_portrait", Child<Image>(preloader)), ("_progress", Child<Image>(preloader)),
                ("_logos", new List<Sprite> { Picture("logo") }));
            // The loading screen is shown before the switch starts, matching the order the game
            // uses.
            preloader.SetActive(true);
            SceneSwitcher.Instance.SwitchScene(scene);
            // The first wait fails the test if the active scene is not renamed within its limit.
            // The second, with a longer limit, checks that the Preloader deactivates itself once
            // the load is done.
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene, 1));
            Assert.True(Engine.RunUntil(() => !preloader.activeSelf, 5));
        }

        /// <summary>The main menu scene: the window stack, the menu, the damaged-profile window and the window manager.</summary>
        private void BuildMainMenu(string scene)
        {
            // Created before the WindowManager is activated, so the window stack exists when the
            // manager starts; the tests later reach it through AnimationWindow.Instance.
            new GameObject("AnimationWindow").AddComponent<AnimationWindow>();
            // Left inactive here, so any later activation of the menu comes from the manager or
            // the window stack, not from the builder.
            _menu = Inactive("MainMenu");
            // Gives the menu a text whose alpha shows whether its opening fade has finished.
            Child<Text>(_menu);
            _corrupted = new GameObject("PlayerCorrupted", typeof(PlayerCorrupted));
            // The manager's menu and damaged-profile window are assigned while it is inactive, and
            // only then is it activated, so it sees both on start-up.
            var manager = Inactive("WindowManager", typeof(WindowManager)).GetComponent<WindowManager>();
            manager._mainMenu = _menu;
            manager._playerCorruptedWindow = _corrupted;
            manager.gameObject.SetActive(true);
        }

        [Fact]
        public void TheMainMenuOpensAfterTheLoadingScreenAndWindowsCloseBackInOrder()
        {
            Player();
            // The builder receives the scene name and runs when the scene loads, which fills _menu
            // and _corrupted.
            Engine.SceneBuilder = BuildMainMenu;
            LoadBehindTheLoadingScreen("MainMenu");
            Settle();
            Assert.True(_menu.activeSelf);
            // Full scale and an opaque text show that the menu's opening animation ran to its end.
            Assert.Equal(Vector3.one, _menu.transform.localScale);
            Assert.Equal(1f, _menu.GetComponentInChildren<Text>().color.a);

            var settings = Inactive("Settings");
            var sound = Inactive("Sound");
            AnimationWindow.Instance.Open(settings);
            Settle();
            AnimationWindow.Instance.Open(sound);
            Settle();
            // Only the top window is active; opening a window hides the one beneath it, while the
            // stack holds three: menu, settings and sound.
            Assert.Equal((false, false, true), (_menu.activeSelf, settings.activeSelf, sound.activeSelf));
            Assert.Equal(3, AnimationWindow.Instance.CountWindow);

            // Each CloseWindow pops the top window and brings back the one below it, so two closes
            // lead back to the menu.
            AnimationWindow.Instance.CloseWindow();
            Settle();
            Assert.Equal((false, true, false), (_menu.activeSelf, settings.activeSelf, sound.activeSelf));
            AnimationWindow.Instance.CloseWindow();
            Settle();
            Assert.Same(_menu, AnimationWindow.Instance.CurrentWindow);
            Assert.Equal((true, false), (_menu.activeSelf, settings.activeSelf));
        }

        [Fact]
        public void ADamagedProfileOpensItsWindowAfterTheLoadingScreenAndIsRecreated()
        {
            // The path is taken first so the file can be overwritten after Restart has saved the
            // profile on quit.
            var file = ProfileFile("Ann");
            // Relax is saved here so that the later check can show the recreated profile does not
            // keep the damaged one's mode.
            Player().Mode = ModeType.Relax;
            Restart();
            File.WriteAllText(file, "damaged");
            // After the overwrite, the manager is expected to report a damaged profile and to have
            // removed its file.
            Assert.True(ProfileManager.Instance.PlayerCorrupted);
            Assert.False(File.Exists(file));

            Engine.SceneBuilder = BuildMainMenu;
            LoadBehindTheLoadingScreen("MainMenu");
            Settle();
            // Instead of the menu, the damaged-profile window must be on top once the loading
            // screen closes.
            Assert.Same(_corrupted, AnimationWindow.Instance.CurrentWindow);
            Assert.True(_corrupted.activeSelf && !_menu.activeSelf);

            // A players window wired with its two buttons so that CreateCorruptedPlayer has what
            // it needs to rebuild the profile.
            var players = Inactive("Players", typeof(PlayerManager.PlayerManager));
            Set(players.GetComponent<PlayerManager.PlayerManager>(), ("btnCreate", Child<Button>(players)), ("btnDelete", Child<Button>(players)));
            players.GetComponent<PlayerManager.PlayerManager>().CreateCorruptedPlayer();
            AnimationWindow.Instance.CloseWindow();
            Settle();
            Assert.True(_menu.activeSelf);
            Assert.False(ProfileManager.Instance.PlayerCorrupted);
            // The rebuilt profile has Multiplayer mode, not the Relax saved before the damage.
            Assert.Equal(ModeType.Multiplayer, Active.Mode);
            // A second restart shows the rebuilt profile was saved under the same name.
            Restart();
            Assert.Equal("Ann", Active.PlayerName);
        }

        [Fact]
        public void TheLevelScreenOpensWhenTheLastIntroScreenCloses()
        {
            Player();
            GameObject levelUI = null;
            Belmera.Game.Level.Level level = null;
            Engine.SceneBuilder = scene =>
            {
                // IgnoreMouse is set to true so the test can see that closing the last intro
                // screen clears it.
                level = LevelKit.Level();
                level.IgnoreMouse = true;
                // The level scene brings its own AnimationWindow, and the final assertion expects
                // AnimationWindow.Instance to refer to this one.
                var ui = new GameObject("LevelUIAnimation").AddComponent<AnimationWindow>().gameObject;
                levelUI = Inactive("LevelUI");
                // LevelUIAnimation is given the scene's animator and the inactive level UI that it
                // must open.
                Set(ui.AddComponent<LevelUIAnimation>(), ("_animator", ui.GetComponent<AnimationWindow>()), ("_levelUI", levelUI));
            };
            LoadBehindTheLoadingScreen("Level01");
            Settle();
            Assert.True(levelUI.activeSelf);
            Assert.False(level.IgnoreMouse);
            Assert.Same(levelUI, AnimationWindow.Instance.CurrentWindow);
        }

        [Fact]
        public void VolumeSlidersChangeTheProfileAndTheAudio()
        {
            var ann = Player();
            ann.MusicVolume = 0.8f;
            ann.SoundVolume = 0.5f;
            var audio = Audio();
            // Both sliders are children of the same object; the order of the Child calls decides
            // which one is music and which is sound.
            var settings = Inactive("Settings", typeof(SettingVolume));
            var (music, sound) = (Child<Slider>(settings), Child<Slider>(settings));
            Set(settings.GetComponent<SettingVolume>(), ("_musicSlider", music), ("_soundSlider", sound), ("_audioData", Sound("tick")));
            settings.SetActive(true);
            // The engine runs for a while after activation before the sliders are expected to show
            // the profile's 0.8 and 0.5.
            Engine.RunSeconds(1.5f);
            Assert.Equal((0.8f, 0.5f), (music.value, sound.value));

            music.value = 0.2f;
            sound.value = 0.3f;
            // The sound slider moves twice, with a step after each; the profile and the single
            // playing sound source must both end at the last value, 0.32.
            Engine.Step();
            sound.value = 0.32f;
            Engine.Step();
            Assert.Equal((0.2f, 0.32f), (ann.MusicVolume, ann.SoundVolume));
            // Compared to three decimal places, because the volumes are floats.
            Assert.Equal(0.2f, Music(audio).volume, 3);
            Assert.Equal(0.32f, Sounds(audio).Single().volume, 3);

            // A second settings panel, activated after the change, must show the values now stored
            // in the profile: 0.2 and 0.32.
            var inventory = Inactive("InventorySettings", typeof(SettingsPlayer));
            var (music2, sound2) = (Child<Slider>(inventory), Child<Slider>(inventory));
            Set(inventory.GetComponent<SettingsPlayer>(), ("_musicSlider", music2), ("_soundSlider", sound2));
            inventory.SetActive(true);
            Assert.Equal((0.2f, 0.32f), (music2.value, sound2.value));

            // With no active player left, the sliders still set the audio.
            ProfileManager.Instance.DeleteProfile("Ann");
            // After the delete there is no active profile; the music slider must still change the
            // playing music's volume.
            music.value = 0.7f;
            sound.value = 0.9f;
            Assert.Equal(0.7f, Music(audio).volume, 3);
        }

        [Fact]
        public void FullscreenAndTutorialTogglesChangeTheProfileAndTakeEffect()
        {
            var ann = Player();
            var hints = 0;
            // Counts HintsEvent dispatches so the tutorial toggle's side effect can be checked.
            EventManager.Instance.AddEventListener<HintsEvent>(e => hints++);
            var settings = Inactive("Settings");
            var fullscreen = Child<Toggle>(settings);
            fullscreen.gameObject.AddComponent<SwitchingFullScreen>();
            var tutorial = Child<Toggle>(settings);
            tutorial.gameObject.AddComponent<ActivateTutorials>();
            settings.SetActive(true);
            // Both toggles start on, reflecting the new profile's settings.
            Assert.True(fullscreen.isOn && tutorial.isOn);

            // Each press flips both the profile's Fullscreen and Screen.fullScreen; when
            // fullscreen is restored, the screen width must match the current resolution.
            Press(fullscreen);
            Assert.False(ann.Fullscreen || Screen.fullScreen);
            Press(fullscreen);
            Assert.True(ann.Fullscreen && Screen.fullScreen);
            Assert.Equal(Screen.currentResolution.width, Screen.width);

            // Turning tutorials off clears the profile flag and dispatches exactly one HintsEvent.
            Press(tutorial);
            Assert.False(ann.Tutorial);
            Assert.Equal(1, hints);
        }

        [Fact]
        public void TheModeSwitchesWithItsOwnResultsAndAchievements()
        {
            var ann = Player();
            ann.Mode = ModeType.Relax;
            // Relax gets 50 one-star results and Normal gets one three-star result, so the mode
            // switch can show that each mode keeps its own result list.
            for (var i = 1; i <= 50; i++) ann.AddLevelResult(new LevelResult { LevelNumber = i, Star = 1 });
            ann.Mode = ModeType.Normal;
            ann.AddLevelResult(new LevelResult { LevelNumber = 1, Star = 3 });
            // Achievements are loaded after the results; the three-star Played event then
            // completes one achievement in Normal mode.
            AchievementController.Instance.LoadAchievements();
            var completed = 0;
            EventManager.Instance.AddEventListener<AchievementEvent>(e => completed++);
            EventManager.Instance.DispatchEvent(new RescueTeamLevelEvent(RescueTeamLevelEventType.Played, 3, 1));
            Assert.Equal(1, completed);

            var go = Inactive("Mode", typeof(SwitchingMode));
            var texts = new[] { Child<Text>(go), Child<Text>(go) };
            // One tooltip per mode, whose locale key is "Hint" plus the mode name, so switching to
            // Relax must show "HintRelax".
            var tooltips = new[] { ModeType.Normal, ModeType.Relax }.Select(mode => Set(new TooltipMode(), ("_modeType", mode), ("_localeKey", "Hint" + mode))).ToList();
            var bonus = Child<Button>(go);
            // The two Text children are used as the mode name and the tooltip text, and the second
            // one's GameObject also serves as the tooltip object.
            Set(go.GetComponent<SwitchingMode>(), ("_modeName", texts[0]), ("_tooltipGameObject", texts[1].gameObject), ("_tooltipText", texts[1]),
                ("_tooltipModes", tooltips), ("_lockIcon", Child<Image>(go)), ("_bonus", bonus));
            go.SetActive(true);
            Engine.Step();
            var mode = go.GetComponent<SwitchingMode>();
            Assert.Equal("Normal", texts[0].text);

            // Relax brings back its 50 results, enables the bonus button and has no record of the
            // Normal achievement, so the same event completes it again (count 2).
            mode.NextMode();
            Assert.Equal(("Relax", ModeType.Relax, "HintRelax"), (texts[0].text, ann.Mode, texts[1].text));
            Assert.Equal(50, ann.GetCurrentLevelResult().Count);
            Assert.True(bonus.interactable);
            Assert.Null(ann.GetAchievementProfile("AchieveFirstRescue"));
            EventManager.Instance.DispatchEvent(new RescueTeamLevelEvent(RescueTeamLevelEventType.Played, 3, 1));
            Assert.Equal(2, completed);

            // Multiplayer has no level results and disables the bonus button; its name text is
            // "Multitasking".
            mode.NextMode();
            Assert.Equal(("Multitasking", ModeType.Multiplayer), (texts[0].text, ann.Mode));
            Assert.Null(ann.GetCurrentLevelResult());
            Assert.False(bonus.interactable);
            // Two steps back return to Normal, whose single result and completed first achievement
            // are still there.
            mode.PreviousMode();
            mode.PreviousMode();
            Assert.Equal(ModeType.Normal, ann.Mode);
            Assert.Single(ann.GetCurrentLevelResult());
            Assert.True(AchievementController.Instance.Achievements.AchievementList[0].IsComplete);
        }

        [Fact]
        public void ButtonsScenesAndGameEventsPlayTheirSoundsAtTheProfileVolumesAndLosingFocusMutes()
        {
            var ann = Player();
            ann.MusicVolume = 0.6f;
            ann.SoundVolume = 0.5f;
            // AudioFocus is added so that losing and regaining application focus mutes and
            // restores the audio.
            new GameObject("AudioFocus").AddComponent<AudioFocus>();
            var audio = Audio();
            // Once activated, the audio manager takes the profile's music volume of 0.6.
            Assert.Equal(0.6f, Music(audio).volume, 3);

            // The scene sound plays when its object is activated; the button plays its enter and
            // click sounds.
            Set(Inactive("Scene", typeof(SceneSound)).GetComponent<SceneSound>(), ("_sceneSound", Sound("scene"))).gameObject.SetActive(true);
            var button = Set(new GameObject("Button").AddComponent<SoundsButton>(), ("_mouseEnter", Sound("enter")), ("_mouseClick", Sound("click")));
            button.OnPointerEnter(null);
            Press(button);
            var ui = Inactive("SoundsUI", typeof(SoundsUI));
            Set(ui.GetComponent<SoundsUI>(), ("_backpackAudio", Sound("backpack")), ("_bonusAudio", Sound("bonus")), ("_levelFailed", Sound("failed")),
                ("_achieveDone", Sound("achievement")), ("_levelDone", new List<Belmera.Common.Audio.AudioData> { Sound("win"), Sound("cheers") }));
            ui.SetActive(true);
            var events = EventManager.Instance;
            // One event of each kind SoundsUI handles; level completion is expected to play both
            // clips of its list, and the three-star Played event the achievement sound.
            events.DispatchEvent(new RunnerBackpackEvent(RunnerBackpackEventType.ResourcesMovedToTheLevel, null, null));
            events.DispatchEvent(new BonusActivatorComponentEvent(BonusActivatorComponentEventType.BonusActivated, null));
            events.DispatchEvent(new LevelEvent(LevelEventType.LevelComplete, null));
            events.DispatchEvent(new LevelEvent(LevelEventType.LevelFailed, null));
            events.DispatchEvent(new RescueTeamLevelEvent(RescueTeamLevelEventType.Played, 3, 1));
            Engine.Step();
            // The names are sorted before comparing, because the order of the audio sources is not
            // relevant here.
            Assert.Equal(new[] { "achievement", "backpack", "bonus", "cheers", "click", "enter", "failed", "scene", "win" },
                Sounds(audio).Select(s => s.clip.name).OrderBy(n => n));
            // Every sound plays at the profile's sound volume, 0.5, separately from the music's
            // 0.6.
            Assert.All(Sounds(audio), s => Assert.Equal(0.5f, s.volume, 3));

            // Losing focus sets every source, the music included, to 0; regaining it restores
            // music to 0.6 and sounds to 0.5.
            Engine.SetApplicationFocus(false);
            Assert.All(audio.GetComponents<AudioSource>(), s => Assert.Equal(0f, s.volume));
            Engine.SetApplicationFocus(true);
            Assert.Equal(0.6f, Music(audio).volume, 3);
            Assert.All(Sounds(audio), s => Assert.Equal(0.5f, s.volume, 3));
        }
    }
}
