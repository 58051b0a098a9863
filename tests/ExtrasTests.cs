/*
 * Drives the bonus and menu screens through the test engine. Each test builds a screen's objects
 * by hand, sets their serialized fields with Set, activates them and steps frames. It then checks
 * the visible texts, sprites and button states, and the files written under the folder Desktop()
 * returns. LoadScene blocks until the requested scene is active. The guide test hooks
 * Engine.SceneBuilder so that its panel is created only when Level02 loads, and the debug-window
 * test depends on a marker file in the profiles folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Tags;
using RescueTeam.ConceptArt;
using RescueTeam.Guide;
using RescueTeam.Level.GlobalMap;
using RescueTeam.MusicUI;
using RescueTeam.Profiles;
using RescueTeam.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace RescueTeam.Tests
{
    public class ExtrasTests : MetaTestBase
    {
        /// <summary>
        /// Gives the path of a file in the Bonus folder of streaming assets; the art test compares
        /// a downloaded copy against it byte for byte.
        /// </summary>
        private static string Bonus(string file) => Path.Combine(Application.streamingAssetsPath, "Bonus", file);

        private static void LoadScene(string scene)
        {
            SceneManager.LoadScene(scene);
            // Fails the test unless the active scene's name matches within the limit passed to
            // RunUntil.
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene, 1));
        }

        [Fact]
        public void TheMusicPlayerPlaysATrackAndCopiesTheChosenOnesToTheDownloads()
        {
            var desktop = Desktop();
            Player();
            var audio = Audio();
            var track = Engine.CreatePrefab("Track", typeof(MusicUIelement));
            var element = track.GetComponent<MusicUIelement>();
            (element.ToggleSelects, element.TogglePlay) = (Child<Toggle>(track), Child<Toggle>(track));
            Engine.Set(element, "_clipName", Child<Text>(track));
            var window = Inactive("Music", typeof(ToggleGroup), typeof(AudioSource), typeof(MusicUIController), typeof(MusicWindow));
            var player = window.GetComponent<MusicUIController>();
            (player.ToggleGroup, player.AusioSource) = (window.GetComponent<ToggleGroup>(), window.GetComponent<AudioSource>());
            var download = Child<Button>(window);
            Set(player, ("_music", new List<MusicObj> { Set(Asset<MusicObj>(), ("AudioClipName", "Music01")) }), ("_musicPrefab", track),
                ("_musicParent", window.transform), ("_downloadBtn", download), ("_path", Child<Text>(window)));
            window.SetActive(true);
            Engine.Step();
            // Opening the music window sets the music source to volume 0; closing it at the end
            // restores 1.
            Assert.Equal(0f, Music(audio).volume);

            var shown = window.GetComponentInChildren<MusicUIelement>();
            Press(shown.TogglePlay);
            Assert.Equal("Music01", player.AusioSource.clip.name);
            // The select toggle is pressed three times: after the second press the download button
            // is off, and after the third it is on again, so it follows the toggle's state.
            Press(shown.ToggleSelects);
            Press(shown.ToggleSelects);
            Assert.False(download.interactable);
            Press(shown.ToggleSelects);
            Assert.True(download.interactable);
            player.DownloadMusic();
            // The copy is named RescueTeam8_ plus the clip name plus .mp3, inside
            // RescueTeam8_Downloads/Music on the desktop.
            Assert.True(File.Exists(Path.Combine(desktop, "RescueTeam8_Downloads", "Music", "RescueTeam8_Music01.mp3")));

            window.SetActive(false);
            Assert.Equal(1f, Music(audio).volume);
        }

        [Fact]
        public void ConceptArtsArePreviewedAndTheChosenOnesCopiedToTheDownloads()
        {
            var desktop = Desktop();
            var tile = Engine.CreatePrefab("Tile", typeof(ConceptArtUI));
            Set(tile.GetComponent<ConceptArtUI>(), ("_image", Child<Image>(tile)), ("Toggle", Child<Toggle>(tile)));
            // Each art's icon is a sprite named like the art, which is how the tile order is
            // checked next.
            var arts = new[] { "Art01", "Art02" }.Select(name => Set(Asset<ConceptArtObj>(), ("ArtName", name), ("icon", Picture(name)))).ToList();
            var gallery = Inactive("Arts", typeof(ConceptArtController));
            var download = Child<Button>(gallery);
            Set(gallery.GetComponent<ConceptArtController>(), ("_conceptArts", arts), ("_conceptArtPrefab", tile), ("_conceptArtParent", gallery.transform),
                ("_downloadBtn", download), ("_path", Child<Text>(gallery)));
            gallery.SetActive(true);
            Engine.Step();
            var tiles = gallery.GetComponentsInChildren<ConceptArtUI>();
            Assert.Equal(new[] { "Art01", "Art02" }, tiles.Select(t => t.GetComponentInChildren<Image>().sprite.name));

            // Pressing Art01, then Art02, then Art01 again leaves only Art02 chosen, so exactly
            // one file is expected.
            Press(tiles[0].Toggle);
            Press(tiles[1].Toggle);
            Press(tiles[0].Toggle);
            Assert.True(download.interactable);
            gallery.GetComponent<ConceptArtController>().DownloadArts();
            var folder = Path.Combine(desktop, "RescueTeam8_Downloads", "ART");
            Assert.Equal(new[] { "RescueTeam8_Art02.jpg" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            // The download holds the Bonus/Art/Art02.png content unchanged, stored under a .jpg
            // name.
            Assert.Equal(File.ReadAllBytes(Bonus("Art/Art02.png")), File.ReadAllBytes(Path.Combine(folder, "RescueTeam8_Art02.jpg")));
        }

        [Fact]
        public void TheGuideShowsTheCurrentLevelsPageAndPagesOfPlayedLevels()
        {
            var ann = Player();
            // Level 1 is recorded as played with 2 stars in 75 seconds; level 2 gets no result.
            ann.AddLevelResult(new LevelResult { LevelNumber = 1, Star = 2, Time = 75 });
            var wood = LevelKit.Resource("Wood");
            var guides = new[] { "Level01", "Level02" }.Select((name, i) =>
            {
                // Guide i gets 4 + i wood and a three-star time of 60 + i, so Level01 shows 4 and
                // 1:00, and Level02 shows 5 and 1:01.
                var config = Set(LevelKit.Config(LevelKit.Stock(wood, 4 + i)), ("_threeStarTime", 60 + i));
                config.name = name;
                return Set(Asset<Guide.Guide>(), ("_levelConfig", config), ("_levelImage", Picture("image" + i)), ("_previewImage", Picture("preview" + i)));
            }).ToList();
            GuideUI panel = null;
            // The guide panel is built only when Level02 loads, so panel stays null until the
            // scene switch below reaches that scene.
            Engine.SceneBuilder = scene =>
            {
                if (scene != "Level02") return;
                var go = Inactive("Guide", typeof(GuideUI));
                panel = Set(go.GetComponent<GuideUI>(), ("_levelGuides", guides), ("_levelName", Child<Text>(go)), ("_levelImage", Child<Image>(go)),
                    ("resourceText", new List<Text> { Child<Text>(go) }), ("_description", Child<Text>(go)), ("_yourTime", Child<Text>(go)), ("_needTime", Child<Text>(go)),
                    ("_stars", Enumerable.Range(0, 3).Select(i => Child<Image>(go)).ToList()), ("_isLevelGuide", true));
                go.SetActive(true);
            };
            // Joins the texts of the panel's active children and appends the number of its active
            // images. GetComponentsInChildren skips inactive objects, so hidden stars are not
            // counted.
            string Page() => string.Join(" ", panel.GetComponentsInChildren<Text>().Select(t => t.text)) + " " + panel.GetComponentsInChildren<Image>().Length;

            LoadScene("MapGlobalScene");
            StoryLineManager.Instance.SetCurrentScene(((StoryLine)Resources.Load("StoryLine")).StoryLineList[1].Scene);
            SceneSwitcher.Instance.SwitchScene("Level02");
            Assert.True(Engine.RunUntil(() => panel != null, 2));
            // Level02 is unplayed: 5 wood, description Guide2, your time 0:00, needed time 61 s
            // shown as 1:01, and one active image.
            Assert.Equal("Level 2 5 Guide2 0:00 1:01 1", Page());

            var cell = Inactive("Cell", typeof(Button), typeof(Image), typeof(GuideCell));
            Set(cell.GetComponent<GuideCell>(), ("_levelName", Child<Text>(cell)), ("_lockIcon", Child<Image>(cell)));
            var grid = Inactive("Grid", typeof(GridGuide));
            Set(grid.GetComponent<GridGuide>(), ("_guidCell", cell));
            grid.SetActive(true);
            Engine.Step();
            var cells = grid.GetComponentsInChildren<Button>();
            // The cell for played level 1 is enabled and the cell for level 2 is not.
            Assert.Equal((true, false), (cells[0].interactable, cells[1].interactable));
            Assert.Equal("Level 2", cells[1].GetComponentInChildren<Text>().text);
            Press(cells[0]);
            // The level 1 page shows 4 wood, the 75 s time as 1:15 and 1:00 needed; three images
            // are active, one more than the two earned stars.
            Assert.Equal("Level 1 4 Guide1 1:15 1:00 3", Page());
            // Index 1 is the second guide, Level02, so its page comes back.
            panel.SetGuide(1);
            Assert.Equal("Level 2 5 Guide2 0:00 1:01 1", Page());
        }

        [Fact]
        public void CharactersAreListedAndBrowsedInACircle()
        {
            var icon = Engine.CreatePrefab("Icon", typeof(Image));
            Child<Text>(icon);
            var gallery = Inactive("Characters", typeof(Characters.Characters));
            var (picture, name, description) = (Child<Image>(gallery), Child<Text>(gallery), Child<Text>(gallery));
            Set(gallery.GetComponent<Characters.Characters>(), ("_characterIcon", icon), ("_image", picture), ("_name", name), ("_descr", description),
                ("_icons", Enumerable.Range(0, 10).Select(i => Picture("icon" + i)).ToList()), ("_images", Enumerable.Range(0, 10).Select(i => Picture("image" + i)).ToList()));
            gallery.SetActive(true);
            Engine.Step();
            // Picks out the list icons by sprite name, which leaves out the gallery's own picture
            // Image.
            var icons = gallery.GetComponentsInChildren<Image>().Where(i => i.sprite?.name.StartsWith("icon") == true).ToList();
            // The icon at index 9 is labelled personage9, the same text later shown as that
            // character's name.
            Assert.Equal("personage9", icons[9].GetComponentInChildren<Text>().text);

            var characters = gallery.GetComponent<Characters.Characters>();
            characters.LoadCharacterDescr(icons[1].gameObject);
            Assert.Equal(("image1", "personage1", "persdesctext1"), (picture.sprite.name, name.text, description.text));
            // Browsing wraps around: starting from 1, two steps of -1 reach 0 and then 9, and one
            // step of +1 from 9 gives 0.
            characters.GetCharacter(-1);
            characters.GetCharacter(-1);
            Assert.Equal(("image9", "personage9"), (picture.sprite.name, name.text));
            characters.GetCharacter(1);
            Assert.Equal("image0", picture.sprite.name);
        }

        [Fact]
        public void TheCreditsListThePublisherThenTheDevelopers()
        {
            var cell = Engine.CreatePrefab("Cell", typeof(Text));
            var credits = Inactive("Credits", typeof(Credits.Credits));
            Set(credits.GetComponent<Credits.Credits>(), ("_creditCell", cell));
            credits.SetActive(true);
            var text = credits.GetComponentInChildren<Text>().text;
            var keys = new[] { "credits01_1_headers", "credits01_1_names", "credits01_5_names", "credits02_0_headers", "credits02_1_headers", "credits02_6_names" };
            // Sorting the keys by where they appear in the text must give the listed order, so the
            // credits01 entries come before the credits02 ones.
            Assert.Equal(keys, keys.OrderBy(k => text.IndexOf(k)));
            // A key missing from the text has IndexOf -1 and would sort first, which is why
            // presence is checked separately.
            Assert.DoesNotContain(keys, k => text.IndexOf(k) < 0);
            Assert.DoesNotContain("credits01_6", text);
        }

        [Fact]
        public void AScreenshotHidesTheLevelScreenAndTaggedObjectsWhileItIsSaved()
        {
            var desktop = Desktop();
            LoadScene("Level01");
            LevelKit.Level();
            // The tree carries the Tree tag that the screenshot hides; the house does not.
            var tree = LevelKit.Place(LevelKit.Prefab("Tree", new[] { "Tree", "Plant" }, LevelKit.State("Idle")));
            var house = LevelKit.Place(LevelKit.Prefab("House", new[] { "House" }, LevelKit.State("Idle")));
            var levelUI = new GameObject("LevelUI");
            var shooter = Inactive("Screenshot", typeof(TakeScreenshot));
            Set(shooter.GetComponent<TakeScreenshot>(), ("_levelUI", levelUI), ("_tags", new TagCollection(new[] { "Tree" })));
            shooter.SetActive(true);
            Engine.Step();

            // Holding J for one frame takes the shot. The PNG is named after the active scene, the
            // level UI and Tree-tagged objects are hidden, and the house stays visible.
            Input.SetKey(KeyCode.J, true);
            Engine.Step();
            Input.SetKey(KeyCode.J, false);
            Assert.True(File.Exists(Path.Combine(desktop, "Level01.png")));
            Assert.Equal((false, false, true), (levelUI.activeSelf, tree.gameObject.activeSelf, house.gameObject.activeSelf));
            // A little over a second later, the hidden objects are active again.
            Engine.RunSeconds(1.1f);
            Assert.True(levelUI.activeSelf && tree.gameObject.activeSelf);
        }

        [Fact]
        public void TheDebugWindowLivesOnlyWithItsFileAndCopiesTheErrorLog()
        {
            var marker = Path.Combine(ProfileManager.Instance.ProfilesPath, "debug");
            // Without the marker file, the window is gone after one frame; Unity's overloaded ==
            // reports a destroyed component as null.
            var absent = new GameObject("Debug").AddComponent<DebugWindow>();
            Engine.Step();
            Assert.True(absent == null);

            File.WriteAllText(marker, "");
            var debug = new GameObject("Debug").AddComponent<DebugWindow>();
            Debug.Log("all is well");
            Debug.LogError("a missing sprite");
            LoadScene("Other");
            GUILayout.PressButton("Copy log to the clipboard");
            Engine.Step();
            Assert.True(debug != null);
            // Only the LogError call counts toward the error total.
            Assert.Contains("Errors count: 1", GUI.Labels);
            // The copied log starts with the error message and a newline, and it leaves out
            // ordinary Debug.Log lines.
            Assert.StartsWith("a missing sprite\n", GUIUtility.systemCopyBuffer);
            Assert.DoesNotContain("all is well", GUIUtility.systemCopyBuffer);
            // Empties Errors so that the error logged on purpose above does not stay in it.
            Errors.Clear();
        }
    }
}
