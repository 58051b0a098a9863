/*
 * Tests how a level ends and the level UI around it: goal rows, the star timer, the win with
 * fireworks, score, stars and the saved profile, the lose window, the pause menu, and switching
 * scenes for reload and back to the map. Each test builds a config, calls Scene from LevelScreens,
 * adds the UI component under test with Ui or On, and advances time with Engine.RunSeconds or
 * RunUntil. Assertions read the texts, sprites, fill amounts and active flags of the built
 * objects. Several tests set Level.Started by hand, because the level clock and win timing are
 * checked only once it is set.
 */
namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Belmera.Common.Audio;
    using Belmera.Common.SceneManagement;
    using Belmera.Game.TaskManagement;
    using RescueTeam.Level;
    using RescueTeam.Level.GlobalMap;
    using RescueTeam.Level.Goals;
    using RescueTeam.Profiles;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using Xunit;
    using static LevelKit;

    public class LevelScreensEndTests : LevelScreens
    {
        [Fact]
        public void GoalsShowWhatRemainsAndTickWhenCompleteWhileTheTimerDrainsItsMetersAndSoundsTheAlarm()
        {
            var money = Resource("Money");
            // The three-star time is 2 s, two-star 4 s and one-star 6 s, with 1 Money already in
            // stock.
            var config = Timed(2, 4, 6, Stock(money, 1));
            // %i in a description is replaced by what still remains of the goal.
            Engine.Set(config.Win(ResourceAtLeast(money, 10)), "_description", "Collect %i coins");
            // The orders goal needs two TaskQueued events.
            var queued = Trigger<TaskTrigger>(TaskManagerEventType.TaskQueued, 2);
            Engine.Set(config.Win(queued), "_description", "Give %i orders");
            Scene(config);
            var goals = GoalRows(out var open, out var done);
            var alarm = Sound("alarm", loopDelay: 0);
            new GameObject("Audio").AddComponent<AudioManager>();
            // Both meters are made under goals after its rows, which matters for the Skip below.
            var timer = Ui<GameTimeDrawer>(("_alarm", alarm), ("_meterThreeStar", Child<Image>(goals)), ("_meterTwoStar", Child<Image>(goals)));
            Engine.Step();

            var rows = goals.GetComponentsInChildren<LevelGoalUI>();
            string Texts() => string.Join(", ", rows.Select(r => r.GetComponentInChildren<Text>().text));
            // The coins goal shows 9 because the stock of 1 counts against the 10 needed.
            Assert.Equal("Collect 9 coins, Give 2 orders", Texts());
            Level.ModifyResourceCount(money, 4);
            var task = Task("Order");
            var site = Site("Site", Vector3.zero, task);
            Engine.Step();
            TaskManager.Instance.AddTask(site, task);
            // Adding 4 leaves 10 − 5 = 5 coins, and one queued task leaves 1 order.
            Assert.Equal("Collect 5 coins, Give 1 orders", Texts());
            Level.ModifyResourceCount(money, 5);
            // Adding 5 more reaches 10, so the coins row shows 0. Its check turns to the done
            // sprite and its animator enters GoalTaked, while the orders row stays open.
            Assert.Equal("Collect 0 coins, Give 1 orders", Texts());
            Assert.Equal(new[] { done, open }, rows.Select(r => r.GetComponentInChildren<Image>().sprite));
            Assert.True(rows[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("GoalTaked"));

            // The rows were built when the container was added, so their two check images come
            // first. Skipping them leaves the three-star meter, then the two-star meter.
            var meters = goals.GetComponentsInChildren<Image>().Skip(2).ToArray();
            Level.Started = true;
            Engine.RunSeconds(1);
            // Each meter drains over its own span: three-star from 0 to 2 s, two-star from 2 to 4
            // s. At 1 s that gives 0.5 and 1.
            Assert.Equal((0.5f, 1f), (meters[0].fillAmount, meters[1].fillAmount), new Near(0.05f));
            Engine.RunSeconds(2);
            // At 3 s the three-star meter is empty, the two-star meter is half full, and the alarm
            // has played once.
            Assert.Equal((0f, 0.5f), (meters[0].fillAmount, meters[1].fillAmount), new Near(0.05f));
            Assert.Equal(1, Played(alarm));
            Engine.RunSeconds(1.5f);
            // At 4.5 s both meters are empty, the alarm has played a second time, and the timer
            // object is hidden.
            Assert.Equal(0f, meters[1].fillAmount);
            Assert.Equal(2, Played(alarm));
            Assert.False(timer.gameObject.activeSelf);
        }

        /// <summary>The goal rows of the level, built by the container from a row prefab.</summary>
        static GameObject GoalRows(out Sprite open, out Sprite done)
        {
            // A pooled row with an Animator, so the test can read the GoalTaked state.
            var row = Pooled("Goal", typeof(Animator), typeof(LevelGoalUI));
            open = Picture();
            done = Picture();
            Engine.Set(row.GetComponent<LevelGoalUI>(), "_checkImage", Child<Image>(row));
            Engine.Set(row.GetComponent<LevelGoalUI>(), "_text", Child<Text>(row));
            Engine.Set(row.GetComponent<LevelGoalUI>(), "_checkUncomplete", open);
            Engine.Set(row.GetComponent<LevelGoalUI>(), "_checkComplete", done);
            var goals = new GameObject("Goals", typeof(RectTransform));
            // The container clones row into goals as soon as it is added. The next test reads the
            // rows without stepping the engine.
            Ui<LevelGoalsContainer>(("_levelGoal", row), ("_container", goals.transform));
            return goals;
        }

        [Fact]
        public void AGoalMetBeforeItsRowIsBuiltShowsDoneAndTheGoalsAfterItStillGetTheirRows()
        {
            var money = Resource("Money");
            // A stock of 3 meets the coins goal before any row exists.
            var config = Config(Stock(money, 3));
            Engine.Set(config.Win(ResourceAtLeast(money, 2)), "_description", "Collect %i coins");
            Engine.Set(config.Win(ResourceAtLeast(Resource("Wood"), 2)), "_description", "Cut %i logs");
            Scene(config);

            var rows = GoalRows(out var open, out var done).GetComponentsInChildren<LevelGoalUI>();

            // The met goal reads 0 left and shows done, and the wood goal after it still gets a
            // row reading 2.
            Assert.Equal(new[] { "Collect 0 coins", "Cut 2 logs" }, rows.Select(r => r.GetComponentInChildren<Text>().text));
            Assert.Equal(new[] { done, open }, rows.Select(r => r.GetComponentInChildren<Image>().sprite));
            Assert.True(rows[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("GoalTaked"));
        }

        [Theory]
        [InlineData(ModeType.Normal, 2, 200, 1870)]
        [InlineData(ModeType.Relax, 3, 300, 70)]
        public void AWinSetsOffFireworksThenAwardsStarsByTheTimeScoreAndCoinsAndSavesTheResult(ModeType mode, int stars, int coins, int score)
        {
            var money = Resource("Money");
            var config = Timed(10, 20, 30, Stock(money, 0));
            config.Win(ResourceAtLeast(money, 6));
            // Index 1 on the main map is level number 2, as result.LevelNumber and the event
            // check.
            FromMap(1);
            Scene(config, mode);
            WinWindow(out var window, out var firework);
            var played = Heard<RescueTeamLevelEvent>();
            var saved = Path.Combine(ProfileManager.Instance.ProfilesPath, "Tester.profile");
            Level.Started = true;
            // 12.5 s passes before the win, which falls between the three-star and two-star times.
            Engine.RunSeconds(12.5f);
            // +4, −1, +3 reaches 6 and wins. The positive changes sum to 7, the resources value
            // the window shows.
            Level.ModifyResourceCount(money, 4);
            Level.ModifyResourceCount(money, -1);
            Level.ModifyResourceCount(money, 3);

            Engine.RunSeconds(2);
            // Fireworks go off within two seconds, while the window is still closed.
            Assert.NotEmpty(Taken(firework));
            Assert.False(window.activeSelf);
            Assert.True(Engine.RunUntil(() => window.activeSelf, 4));
            // The window opens within four more seconds, but the profile file is not written yet.
            Assert.False(File.Exists(saved));
            // Only after the level pauses does the window show score, time, resources and gold in
            // that order, with the result saved.
            Assert.True(Engine.RunUntil(() => Level.Paused, 5));
            Assert.Equal(new[] { score.ToString(), "0:12", "7", coins.ToString() }, window.GetComponentsInChildren<Text>().Select(t => t.text));
            // Only as many of the three star images are active as stars were won.
            Assert.Equal(stars, window.GetComponentsInChildren<Image>().Count(i => i.gameObject.activeSelf));
            var result = Active.GetCurrentLevelResult().Single();
            Assert.Equal((2, 12f, stars, coins, (float)score), (result.LevelNumber, result.Time, result.Star, result.Coins, result.Score));
            Assert.True(File.Exists(saved));
            Assert.Equal((RescueTeamLevelEventType.Played, stars, 2), (played.Single().EventSubtype, played[0].StarCount, played[0].LevelNumber));
        }

        [Fact]
        public void TheWinScoreCountsEachResultUpToItsOwnValueEvenPastTheScore()
        {
            var board = new GameObject("Score", typeof(RectTransform));
            var score = On<WinScore>(board, ("_scoreText", Child<Text>(board)), ("_timeText", Child<Text>(board)),
                ("_resourcesText", Child<Text>(board)), ("_goldText", Child<Text>(board)));

            // Counting runs for two seconds, and each text stops at its own value even when, like
            // 30 gold, it is larger than the score of 3.
            score.ShowScore(3, 12, 2, 30);
            Engine.RunSeconds(2);
            Assert.Equal(new[] { "3", "12", "2", "30" }, board.GetComponentsInChildren<Text>().Select(t => t.text));
        }

        [Fact]
        public void ACompletedLoseConditionPausesTheLevelAndOpensTheLoseWindowWithItsText()
        {
            var fire = Resource("Fire");
            var config = Config();
            config.Win(ResourceAtLeast(Resource("Money"), 5));
            var burned = ResourceAtLeast(fire, 3);
            config.Lose(burned);
            Scene(config);
            // The pause menu here is only a placeholder, and the test checks that the level UI
            // object gets hidden.
            var levelUi = LevelUi(("_pauseMenu", new GameObject("Pause")));
            var lose = new GameObject("Lose", typeof(RectTransform));
            lose.SetActive(false);
            // The key maps the burned trigger to the text key LoseFire, which the lose window
            // shows.
            var keys = new List<LoseTriggerKeys> { Engine.Set(Engine.Set(new LoseTriggerKeys(), "_trigger", burned), "_key", "LoseFire") };
            Ui<LoseWindow>(("_loseWindow", lose), ("_loseText", Child<Text>(lose)), ("_loseTriggerKeys", keys));
            Level.Started = true;
            Engine.RunSeconds(1);

            // Fire reaching 3 completes the lose condition and pauses the level at once, before
            // the window animates in.
            Level.ModifyResourceCount(fire, 3);
            Assert.True(Level.Paused);
            Engine.RunSeconds(1);
            Assert.True(lose.activeSelf);
            Assert.False(levelUi.activeSelf);
            Assert.Equal("LoseFire", lose.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void EscapeOpensThePauseMenuWhichPausesTheLevelUntilItCloses()
        {
            Scene(Config());
            var menu = new GameObject("Pause", typeof(RectTransform));
            menu.SetActive(false);
            menu.AddComponent<RescueTeam.UI.PauseMenu>();
            var levelUi = LevelUi(("_pauseMenu", menu));
            Level.Started = true;
            Engine.RunSeconds(1);

            // Escape is held for exactly one step and then released, so the hot key sees a single
            // press.
            Input.SetKey(KeyCode.Escape, true);
            Engine.Step();
            Input.SetKey(KeyCode.Escape, false);
            Engine.RunSeconds(1);
            Assert.True(menu.activeSelf);
            Assert.True(Level.Paused && Level.IgnoreMouse);
            // While the menu is open the level clock must not move.
            var pausedAt = Level.CurrentLevelTime;
            Engine.RunSeconds(1);
            Assert.Equal(pausedAt, Level.CurrentLevelTime);

            // Closing the top window of the stack hides the menu, brings the level UI back and
            // resumes the clock.
            AnimationWindow.Instance.CloseWindow();
            Engine.RunSeconds(1);
            Assert.False(menu.activeSelf);
            Assert.True(levelUi.activeSelf);
            Assert.False(Level.Paused || Level.IgnoreMouse);
            Engine.RunSeconds(1);
            // A 0.9 s bound allows for the step in which resuming happens.
            Assert.True(Level.CurrentLevelTime > pausedAt + 0.9f);
        }

        [Fact]
        public void TheLevelShowsItsNumberReloadSwitchesToItAgainAndBackReturnsToTheMapItCameFrom()
        {
            FromMap(1);
            var label = new GameObject("Name").AddComponent<Text>();
            Ui<LevelName>(("_levelNameText", label));
            var reload = On<ReloadLevel>(new GameObject("Reload", typeof(Button)));
            var switches = Heard<SceneSwitcherEvent>();
            Engine.Step();
            // Index 1 of the story line shows as Level 2.
            Assert.Equal("Level 2", label.text);

            Press(reload.GetComponent<Button>());
            // Reload loads Level02 again, and the old scene's button is then destroyed, so Unity's
            // == null holds.
            Assert.True(Engine.RunUntil(() => switches.Any(e => e.EventSubtype == SceneSwitcherEventType.SceneSwitchingComplete), 5));
            Assert.Equal("Level02", SceneManager.GetActiveScene().name);
            Assert.True(reload == null);

            // For each map, the level is entered from that map, and Back must return to it.
            foreach (var map in new[] { "MapGlobalScene", "CollectorMapGlobalScene" })
            {
                FromMap(0, map);
                var back = On<SwitchingSceneMap>(new GameObject("Back", typeof(Button)), ("_mapGlobalScene", SceneName("MapGlobalScene")), ("_mapCollectorScene", SceneName("CollectorMapGlobalScene")));
                Engine.Step();
                Press(back.GetComponent<Button>());
                Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == map, 5));
            }
        }
    }
}
