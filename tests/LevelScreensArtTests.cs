/*
 * Tests the screens that open over a level: the opening and end dialogs, comics before or after
 * the level, and tutorial hints. Each test builds a level config with LevelKit helpers and sets up
 * the scene through Scene. It then adds the screen components (LevelUiAnimation, WinWindow) and
 * steps the engine once so they start. From there it drives the screens by calling controller
 * methods, changing resource counts and clicking at world points. It checks the shown texts,
 * active flags and the events it heard. Setup always runs in the order config, scene, screens,
 * then Engine.Step, and the assertions depend on that first step having run.
 */
namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using Belmera.Game.TaskManagement;
    using RescueTeam.Level.Dialog;
    using RescueTeam.Level.Tutorial;
    using RescueTeam.UI;
    using UnityEngine;
    using UnityEngine.UI;
    using Xunit;
    using static LevelKit;

    /// <summary>Dialogs, tutorials and comics over the level.</summary>
    public class LevelScreensArtTests : LevelScreens
    {
        /// <summary>
        /// Engine.Set writes a private field and returns the object, so the two calls nest. Centre
        /// is the default position, and the first test measures the Lower offset against it.
        /// </summary>
        static DialogPhrase Phrase(string key, DialogPhrase.TextPosition position = DialogPhrase.TextPosition.Centre) =>
            Engine.Set(Engine.Set(new DialogPhrase(), "_dialogKey", key), "_PhrasePosition", position);

        static LevelComics Comic(bool beforeLevel, params string[] captions)
        {
            // The comic belongs to the Level01 scene. beforeLevel decides whether it plays at
            // level start or after a win, as the two comics tests show.
            var comic = Engine.Set(new LevelComics(), "_level", SceneName("Level01"));
            Engine.Set(comic, "_beforeLevel", beforeLevel);
            // Each caption becomes one frame text, in order. The tests expect one caption per
            // DialogCounter call.
            return Engine.Set(comic, "_dialogKeys", captions.ToList());
        }

        /// <summary>The level UI that LevelUIAnimation opens after the screens before the level.</summary>
        static GameObject LevelUiAnimation(out List<LevelUIEvent> opened)
        {
            // The stack is added before the LevelUIAnimation so that its _animator field has
            // something to point at.
            var stack = new GameObject("Windows").AddComponent<AnimationWindow>();
            var levelUi = new GameObject("LevelUI", typeof(RectTransform));
            // The level UI starts hidden so a test can see the opening screens turn it on.
            levelUi.SetActive(false);
            Ui<LevelUIAnimation>(("_animator", stack), ("_levelUI", levelUi));
            // Heard is called after the component exists, so opened collects only the
            // LevelUIEvents raised from here on.
            opened = Heard<LevelUIEvent>();
            return levelUi;
        }

        [Fact]
        public void TheOpeningDialogShowsPhraseByPhraseAndTheEndDialogAfterAWinThenComicsThenTheWinWindow()
        {
            var money = Resource("Money");
            var config = Config();
            // The win needs at least 1 Money and the config has no stock, so the single
            // ModifyResourceCount(money, 1) below completes the level.
            config.Win(ResourceAtLeast(money, 1));
            config.Dialog.AddRange(new[] { Phrase("Hello"), Phrase("Look", DialogPhrase.TextPosition.Lower) });
            config.DialogEnd.Add(Phrase("WellDone"));
            FromMap(0);
            Scene(config);
            var levelUi = LevelUiAnimation(out var opened);
            WinWindow(out var window, out var firework, new List<LevelComics> { Comic(false, "After1", "After2") });
            var dialog = DialogController.Instance;
            // Single also asserts that the dialog window holds exactly one Text.
            var text = dialog.GetComponentsInChildren<Text>(true).Single();
            var frames = ComicsController.Instance.GetComponentsInChildren<Text>(true).Single();
            // After the first step, the first phrase is showing and the level ignores the mouse
            // while the dialog is up.
            Engine.Step();

            Assert.Equal(("Hello", true), (text.text, Level.IgnoreMouse));
            var centre = text.transform.localPosition;
            dialog.ShowNextPhrase();
            Assert.Equal("Look", text.text);
            // A Lower phrase sits 133 units below where the Centre phrase was drawn.
            Assert.Equal(centre.y - 133, text.transform.localPosition.y);
            dialog.ShowNextPhrase();
            // Closing the last phrase hides the dialog and gives the mouse back to the level.
            Assert.False(text.gameObject.activeInHierarchy || Level.IgnoreMouse);
            Engine.RunSeconds(1);
            Assert.True(levelUi.activeSelf);
            // One second later the level UI is up, and exactly one LevelUIEvent was raised for it.
            Assert.Single(opened);

            // The win opens the end dialog at once and takes the level UI down again.
            Level.ModifyResourceCount(money, 1);
            Assert.Equal("WellDone", text.text);
            Assert.True(text.gameObject.activeInHierarchy);
            Assert.False(levelUi.activeSelf);
            // Closing the end dialog starts the after-level comics, beginning with the first
            // caption.
            dialog.ShowNextPhrase();
            Assert.Equal("After1", frames.text);
            Assert.True(frames.gameObject.activeInHierarchy);
            Engine.RunSeconds(2);
            // Two seconds with the comics open set off no firework, so the win waits for the
            // comics.
            Assert.Empty(Taken(firework));
            // DialogCounter advances to the next frame, which shows only after the one-second
            // wait.
            ComicsController.Instance.DialogCounter();
            Engine.RunSeconds(1);
            Assert.Equal("After2", frames.text);
            // Closing the last frame hides the comics, and the win window must then open within 6
            // seconds.
            ComicsController.Instance.DialogCounter();
            Assert.False(frames.gameObject.activeInHierarchy);
            Assert.True(Engine.RunUntil(() => window.activeSelf, 6));
        }

        [Fact]
        public void WithoutComicsAfterTheLevelTheEndDialogClosingStartsTheWinOnce()
        {
            var money = Resource("Money");
            var config = Config();
            config.Win(ResourceAtLeast(money, 1));
            config.Dialog.Add(Phrase("Hello"));
            config.DialogEnd.Add(Phrase("WellDone"));
            FromMap(0);
            Scene(config);
            WinWindow(out var window, out var firework);
            // The test listens for level events before the win so it can count how many times the
            // win fires.
            var played = Heard<RescueTeam.Level.RescueTeamLevelEvent>();
            Engine.Step();
            DialogController.Instance.ShowNextPhrase();
            Level.ModifyResourceCount(money, 1);
            // While the end dialog is open, two seconds pass without a firework.
            Engine.RunSeconds(2);
            Assert.Empty(Taken(firework));

            DialogController.Instance.ShowNextPhrase();
            // Closing the end dialog starts the win, and the level event must arrive within 12
            // seconds.
            Assert.True(Engine.RunUntil(() => played.Count > 0, 12));
            Assert.True(window.activeSelf);
            // Three more seconds must not fire a second level event or save a second result.
            Engine.RunSeconds(3);
            Assert.Single(played);
            Assert.Single(Active.GetCurrentLevelResult());
        }

        [Fact]
        public void ComicsBeforeTheLevelOpenTheLevelUiWhenClosedAndAWinThenOpensTheWinWindowAtOnce()
        {
            var money = Resource("Money");
            var config = Config();
            config.Win(ResourceAtLeast(money, 1));
            FromMap(0);
            Scene(config);
            var levelUi = LevelUiAnimation(out var opened);
            WinWindow(out var window, out var firework, new List<LevelComics> { Comic(true, "Before") });
            var frames = ComicsController.Instance.GetComponentsInChildren<Text>(true).Single();
            // With a before-level comic, the comics are already open after the first step.
            Engine.Step();

            Assert.Equal("Before", frames.text);
            Assert.True(frames.gameObject.activeInHierarchy);
            // Closing the only frame hides the comics, and one second later the level UI is up
            // with a single LevelUIEvent.
            ComicsController.Instance.DialogCounter();
            Assert.False(frames.gameObject.activeInHierarchy);
            Engine.RunSeconds(1);
            Assert.True(levelUi.activeSelf);
            Assert.Single(opened);
            // With no end dialog or after-level comics, the win sets off fireworks within one
            // second.
            Level.ModifyResourceCount(money, 1);
            Engine.RunSeconds(1);
            Assert.NotEmpty(Taken(firework));
        }

        [Fact]
        public void TutorialHintsOpenAndCloseOnTheirTriggersAndWhileAnArrowShowsOnlyItsObjectTakesClicks()
        {
            var money = Resource("Money");
            // Fix costs 1 Money and the stock is 1. The site's price never changes Money, so only
            // ModifyResourceCount moves it.
            var fix = Task("Fix", Cost(money, 1));
            var config = Config(Stock(money, 1));
            // onHouse fires after one TaskQueued on an object tagged house. It both closes the
            // arrow hint and opens the note.
            var onHouse = Trigger<TaskTrigger>(TaskManagerEventType.TaskQueued, 1, "house");
            var arrow = Engine.Set(Hint(ResourceAtLeast(money, 2), LevelTutorial.TypeOftutorial.WithArrow, "ClickTheHouse", "house"), "_closeTrigger", onHouse);
            var note = Hint(onHouse, LevelTutorial.TypeOftutorial.WithoutArrow, "WellDone");
            config.Tutorial.AddRange(new[] { arrow, note });
            // The level runs in Relax mode with the player's tutorial flag on, so the hints are
            // active.
            Scene(config, Profiles.ModeType.Relax, true);
            Site("Ruins", new Vector3(-2, 0), fix);
            var house = Site("House", new Vector3(2, 0), fix);
            var hint = TutorialController.Instance.GetComponentsInChildren<Text>(true)[0];
            var queued = Heard<TaskInQueueEvent>();
            Engine.Step();

            Assert.Null(TutorialController.Instance.CurrentTutorial);
            // Money goes from 1 to 2, which meets the arrow hint's ResourceAtLeast(money, 2).
            Level.ModifyResourceCount(money, 1);
            Assert.Equal(arrow, TutorialController.Instance.CurrentTutorial);
            Assert.Equal("ClickTheHouse", hint.text);
            // While the arrow points at the house, a click on the ruins queues no task.
            Click(new Vector3(-2, 0));
            Assert.Empty(queued);
            // Clicking the house queues Fix on it. That fires onHouse, which swaps the arrow hint
            // for the note.
            Click(new Vector3(2, 0));
            Assert.Equal(house, queued.Single().Target.Target);
            Assert.Equal(note, TutorialController.Instance.CurrentTutorial);
            // The note text begins with its key and a newline, so the check is StartsWith rather
            // than Equal.
            Assert.StartsWith("WellDone\n", hint.text);
            // A hint without an arrow closes on a click anywhere, including the ruins.
            Click(new Vector3(-2, 0));
            Assert.Null(TutorialController.Instance.CurrentTutorial);
            Assert.False(hint.gameObject.activeInHierarchy);
        }

        [Fact]
        public void AnArrowHintWhoseObjectIsAbsentLeavesTheNextHintFreeToOpen()
        {
            var money = Resource("Money");
            var config = Config(Stock(money, 1));
            // The arrow hint points at the tag shed, which no object in this level carries.
            var lost = Hint(ResourceAtLeast(money, 2), LevelTutorial.TypeOftutorial.WithArrow, "ClickTheShed", "shed");
            var next = Hint(ResourceAtLeast(money, 3), LevelTutorial.TypeOftutorial.WithoutArrow, "WellDone");
            config.Tutorial.AddRange(new[] { lost, next });
            Scene(config, Profiles.ModeType.Relax, true);
            Engine.Step();

            // Money reaches 2 and opens lost's trigger, yet no hint becomes current.
            Level.ModifyResourceCount(money, 1);
            Assert.Null(TutorialController.Instance.CurrentTutorial);
            // Money reaches 3, and next still opens after the hint with no target.
            Level.ModifyResourceCount(money, 1);
            Assert.Equal(next, TutorialController.Instance.CurrentTutorial);
        }

        [Fact]
        public void AHintStartedTwiceCompletesOnceAndOneWithOnlyACloseTriggerStopsWhenTheLevelCloses()
        {
            var money = Resource("Money");
            var config = Config(Stock(money, 1));
            // welcome has no opening trigger, so it shows from the first step and closes once
            // Money is at least 3.
            var welcome = Engine.Set(Hint(null, LevelTutorial.TypeOftutorial.WithoutArrow, "Hello"), "_closeTrigger", ResourceAtLeast(money, 3));
            var once = Hint(ResourceAtLeast(money, 2), LevelTutorial.TypeOftutorial.WithoutArrow, "WellDone");
            config.Tutorial.AddRange(new[] { welcome, once });
            Scene(config, Profiles.ModeType.Relax, true);
            var completed = Heard<TutorialEvent>();
            Engine.Step();
            Assert.Equal(welcome, TutorialController.Instance.CurrentTutorial);

            // once is already listening, so this second start must not make it complete twice.
            once.StartListen(); // already listening since the level began
            Level.ModifyResourceCount(money, 1);
            // Money at 2 completes once exactly one time, though welcome is still the current
            // hint.
            Assert.Single(completed, e => e.Target == once && e.EventSubtype == TutorialEventType.Completed);
            // Money at 3 closes welcome, and the waiting once becomes the current hint.
            Level.ModifyResourceCount(money, 1);
            Assert.Equal(once, TutorialController.Instance.CurrentTutorial);
            // The controller is destroyed while once is still listening, and the next step must
            // not throw, or xUnit fails the test.
            Object.Destroy(TutorialController.Instance.gameObject);
            Engine.Step();
        }
    }
}
