/*
 * Checks player profiles through the menu's players window: creating, choosing and deleting
 * players, name rules and the 15-player cap, saving and reloading across Restart, and keeping a
 * profile when achievements fail to start. The constructor builds one PlayerManager with a toggle
 * group, a warning window, Create and Delete buttons and a Player prefab, all inactive, for every
 * test. Tests drive windows through AnimationWindow.Instance and call Settle before asserting
 * which window is current.
 */
using System.IO;
using System.Linq;
using RescueTeam.Achievements;
using RescueTeam.PlayerManager;
using RescueTeam.Profiles;
using RescueTeam.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RescueTeam.Tests
{
    public class ProfilesTests : MetaTestBase
    {
        /// <summary>
        /// Built once per test by the constructor; they stay inactive until a test activates them.
        /// </summary>
        private readonly GameObject _playersWindow, _warning;
        private readonly PlayerManager.PlayerManager _manager;
        private readonly Button _create, _delete;

        /// <summary>The menu's players window (a list of player toggles, Create and Delete, a warning window), inactive.</summary>
        public ProfilesTests()
        {
            new GameObject("AnimationWindow").AddComponent<AnimationWindow>();
            // The ToggleGroup sits on the players window itself and is passed to the manager as
            // _toggleGroup.
            _playersWindow = Inactive("Players", typeof(ToggleGroup), typeof(PlayerManager.PlayerManager));
            _manager = _playersWindow.GetComponent<PlayerManager.PlayerManager>();
            _warning = Inactive("Warning", typeof(Text));
            _create = Child<Button>(_playersWindow, "Create");
            _delete = Child<Button>(_playersWindow, "Delete");
            // The prefab the manager copies for each list row; its Player component shows the name
            // through a Name child text.
            var player = Engine.CreatePrefab("Player", typeof(Toggle));
            Engine.Set(player.AddComponent<Player>(), "_name", Child<Text>(player, "Name"));
            Set(_manager, ("_toggleGroup", _playersWindow.GetComponent<ToggleGroup>()), ("_warningWindow", _warning),
                ("_warningText", _warning.GetComponent<Text>()), ("btnCreate", _create), ("btnDelete", _delete), ("_player", player));
        }

        /// <summary>
        /// Wraps a name in a detached Text, because CreatePlayer takes a Text rather than a string.
        /// </summary>
        private static Text Name(string text)
        {
            var name = new GameObject("Name").AddComponent<Text>();
            name.text = text;
            return name;
        }

        /// <summary>
        /// Finds the list row whose player has the given name; First throws if no such row exists.
        /// </summary>
        private Toggle Toggle(string name) =>
            _playersWindow.GetComponentsInChildren<Player>().First(p => p.PlayerName == name).GetComponent<Toggle>();

        [Fact]
        public void PlayersAreCreatedChosenAndDeleted()
        {
            // The first player is made from the first-player window before the players window ever shows.
            _manager.CreatePlayer(Name("Ann"));
            Active.MusicVolume = 0.3f;
            // The window is pushed onto the stack before it is activated; its only row, the new
            // player, must start selected.
            AnimationWindow.Instance.AddWindowToStack(_playersWindow);
            _playersWindow.SetActive(true);
            Assert.True(Toggle("Ann").isOn);

            // In the name window, Create and Ok wait for a name; Enter creates the player, clears the field and closes back.
            var nameWindow = Inactive("NameWindow", typeof(CreatePlayerHotKey));
            var input = Child<InputField>(nameWindow);
            input.textComponent = Child<Text>(nameWindow);
            var ok = Child<Button>(nameWindow);
            Set(input.gameObject.AddComponent<InputFieldSetting>(), ("_btnCreate", Child<Button>(nameWindow)), ("_btnOk", ok));
            Set(nameWindow.GetComponent<CreatePlayerHotKey>(), ("_namePlayer", input.textComponent), ("_inputField", input));
            AnimationWindow.Instance.Open(nameWindow);
            Settle();
            // Holds Return for one engine step, releases it, then waits for the windows to settle.
            void Enter()
            {
                Input.SetKey(KeyCode.Return, true);
                Engine.Step();
                Input.SetKey(KeyCode.Return, false);
                Settle();
            }
            // A name of only a space leaves Ok disabled, yet Enter still tries to create: no
            // profile is added and the warning asks for a name.
            input.text = " ";
            Assert.False(ok.interactable);
            Enter();
            Assert.Single(ProfileManager.Instance.GetProfileNames());
            Assert.Equal("Enter a name", _warning.GetComponent<Text>().text);
            // Closes the warning so that the second attempt starts from the name window.
            AnimationWindow.Instance.CloseWindow();
            Settle();
            input.text = "Bob";
            Assert.True(ok.interactable);
            // A valid name creates and activates the profile, empties the field and closes back to
            // the players window; with two players, Delete becomes usable.
            Enter();
            Assert.Equal("Bob", ProfileManager.Instance.ActiveProfileName);
            Assert.Equal("", input.text);
            Assert.Same(_playersWindow, AnimationWindow.Instance.CurrentWindow);
            Assert.True(_playersWindow.activeSelf && !nameWindow.activeSelf);
            Assert.True(_delete.interactable);
            // The audio manager is created while the second player is active, so choosing the
            // first one must apply that player's 0.3 music volume.
            var audio = Audio();

            // The list shows both; choosing Ann loads her from her file and applies her volumes.
            Press(Toggle("Ann"));
            _manager.ChoosePlayer();
            Assert.Equal("Ann", ProfileManager.Instance.ActiveProfileName);
            Assert.Equal(0.3f, Music(audio).volume, 3);

            // DeletePlayerName is expected to set its Text to the confirmation question as soon as
            // the component is added.
            Assert.Equal("Delete this player?", new GameObject("Confirm", typeof(Text), typeof(DeletePlayerName)).GetComponent<Text>().text);
            // Deleting the chosen player leaves the other one active, removes its file and
            // disables Delete, since one player is left.
            _manager.DeletePlayer();
            Assert.Equal(new[] { "Bob" }, ProfileManager.Instance.GetProfileNames());
            Assert.Equal("Bob", Active.PlayerName);
            Assert.False(File.Exists(ProfileFile("Ann")));
            Assert.False(_delete.interactable);
        }

        [Fact]
        public void ANameMustBeNewAndNotEmptyAndThereAreAtMost15()
        {
            _manager.CreatePlayer(Name("Ann"));
            AnimationWindow.Instance.AddWindowToStack(_playersWindow);
            _playersWindow.SetActive(true);

            // A duplicate name opens the warning window on top of the stack, with the duplicate
            // message.
            _manager.CreatePlayer(Name("Ann"));
            Settle();
            Assert.Same(_warning, AnimationWindow.Instance.CurrentWindow);
            Assert.True(_warning.activeSelf);
            Assert.Equal("A player with this name already exists", _warning.GetComponent<Text>().text);
            AnimationWindow.Instance.CloseWindow();
            Settle();
            // An empty name gets the "Enter a name" warning and adds no profile.
            _manager.CreatePlayer(Name(""));
            Settle();
            Assert.Equal("Enter a name", _warning.GetComponent<Text>().text);
            Assert.Single(ProfileManager.Instance.GetProfileNames());
            AnimationWindow.Instance.CloseWindow();
            Settle();

            // With a single profile, PlayerButton disables its Delete button after one step.
            var buttons = Inactive("Buttons", typeof(PlayerButton));
            var delete = Child<Button>(buttons);
            Set(buttons.GetComponent<PlayerButton>(), ("_btnCreate", Child<Button>(buttons)), ("_btnDelete", delete));
            buttons.SetActive(true);
            Engine.Step();
            Assert.False(delete.interactable);

            // One Text reused for every press; the loop tries Player2 to Player16, 15 presses, and
            // only the first 14 are added, giving 15 profiles, after which Create is disabled.
            var name = Name("");
            _create.onClick.AddListener(() => _manager.CreatePlayer(name));
            for (var i = 2; i <= 16; i++)
            {
                name.text = "Player" + i;
                Press(_create);
            }
            Assert.Equal(15, ProfileManager.Instance.GetProfileNames().Count);
            Assert.False(_create.interactable);
            // The list opens scrolled to the active player, the fifth of 15.
            Player("Player5");
            var list = new GameObject("List", typeof(ScrollRect), typeof(ScrollRectSetting)).GetComponent<ScrollRect>();
            Assert.Equal(2 / 3f, list.verticalNormalizedPosition, 3);
        }

        [Fact]
        public void TheActiveProfileIsSavedAndLoadedAgainFromItsFiles()
        {
            // Quitting at the first-player window leaves no player, and the next start sees none rather than a damaged one.
            Assert.Null(Active);
            Restart();
            Assert.False(ProfileManager.Instance.PlayerCorrupted);

            // The second profile is made active last, so it is the one expected to be active after
            // the restart.
            var ann = Player("Ann");
            ann.Mode = ModeType.Relax;
            ann.AddLevelResult(new LevelResult { LevelNumber = 1, Star = 2, Coins = 40, Time = 95 });
            ann.AddShopProfile("Hat");
            Player("Bob").SoundVolume = 0.6f;
            Restart();

            Assert.Equal(new[] { "Ann", "Bob" }, ProfileManager.Instance.GetProfileNames());
            Assert.Equal(0.6f, Active.SoundVolume);
            ann = Player("Ann");
            Assert.Equal(ModeType.Relax, ann.Mode);
            // The saved time of 95 comes back as the best time of the single Relax result,
            // together with its stars and coins.
            Assert.Equal(95, ann.GetCurrentLevelResult().Single().BestTime);
            Assert.Equal((2, 40), (ann.GetCurrentStar(), ann.GetCurrentCoins()));
            Assert.NotNull(ann.GetShopProfile("Hat"));
            Assert.False(ProfileManager.Instance.PlayerCorrupted);

            // Deleting the active Ann, first in the list, leaves Bob to be loaded at the next start.
            ProfileManager.Instance.DeleteProfile("Ann");
            Restart();
            Assert.False(ProfileManager.Instance.PlayerCorrupted);
            Assert.Equal("Bob", Active.PlayerName);
        }

        [Fact]
        public void AnErrorWhileLoadingAchievementsKeepsAGoodProfile()
        {
            Player("Ann");
            Restart();
            // An achievement whose trigger is missing makes the achievements' start-up fail.
            var achievements = ((Achievements.Achievements)Resources.Load("Achievements")).AchievementList;
            var broken = Asset<Achievement>();
            achievements.Add(broken);
            try
            {
                // Reading Active here is expected to give the profile even though the achievements
                // fail with an error.
                Assert.Equal("Ann", Active?.PlayerName);
            }
            finally
            {
                achievements.Remove(broken);
            }
            Assert.False(ProfileManager.Instance.PlayerCorrupted);
            Assert.True(File.Exists(ProfileFile("Ann")));
            // The failure appears as a logged NullReferenceException; the list is then cleared, so
            // that this expected error is not left in it.
            Assert.Contains(Errors, e => e.Contains(nameof(System.NullReferenceException)));
            Errors.Clear();
        }
    }
}
