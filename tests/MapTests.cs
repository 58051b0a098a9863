/*
 * Tests for the map and meta screens. The constructor installs Build as the engine's scene
 * builder, so each scene switch fills the new scene: map scenes get a tooltip, one marker per
 * level and a GlobalMapController, and other scenes get only a back-to-map button. The tests check
 * which markers open from a player's results, how a marker is selected and then loaded, the
 * collector map, the story line debug window, achievements, and the shop and park purchases.
 * Restart reloads the game so the tests can check what stays saved for the player.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Common.SceneManagement;
using Belmera.Game.Level;
using RescueTeam.Achievements;
using RescueTeam.Level;
using RescueTeam.Level.GlobalMap;
using RescueTeam.Map.Park;
using RescueTeam.Profiles;
using RescueTeam.Shop;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace RescueTeam.Tests
{
    public class MapTests : MetaTestBase
    {
        /// <summary>
        /// The number of markers for the main map; OpenAllMainLevels raises it to 50 before
        /// switching to the map.
        /// </summary>
        private int _mapLevels = 3;
        /// <summary>
        /// The markers of the map scene built last, replaced on every map scene load.
        /// </summary>
        private List<GlobalMapLevel> _levels;
        /// <summary>
        /// The tooltip's text object, which the tooltip component shows and hides.
        /// </summary>
        private GameObject _tooltip;

        public MapTests() => Engine.SceneBuilder = Build;

        /// <summary>The map scenes hold a marker per level of their story line; a level scene holds the button back to the map.</summary>
        private void Build(string scene)
        {
            // A scene whose name lacks "Map" is taken as a level scene and gets only the button
            // back to the main or collector map.
            if (!scene.Contains("Map"))
            {
                var back = new GameObject("BackToMap").AddComponent<Button>();
                back.gameObject.AddComponent<SwitchingSceneMap>();
                Set(back.GetComponent<SwitchingSceneMap>(), ("_mapGlobalScene", SceneName("MapGlobalScene")), ("_mapCollectorScene", SceneName("CollectorMapGlobalScene")));
                return;
            }
            var collector = scene == "CollectorMapGlobalScene";
            // The collector map uses its own story line asset and one marker per entry. The main
            // map builds _mapLevels markers and gives any marker past the end of the story line an
            // empty LevelInfo.
            var infos = ((StoryLine)Resources.Load(collector ? "StoryLineCollector" : "StoryLine")).StoryLineList;
            var tooltip = Inactive("Tooltip", typeof(GlobalMapTooltip));
            _tooltip = Child<Text>(tooltip).gameObject;
            Set(tooltip.GetComponent<GlobalMapTooltip>(), ("_tooltip", _tooltip), ("_tooltipText", _tooltip.GetComponent<Text>()));
            // The tooltip object is active so its component can run, but its text starts hidden
            // until a marker is hovered.
            tooltip.SetActive(true);
            _tooltip.SetActive(false);

            _levels = Enumerable.Range(0, collector ? infos.Count : _mapLevels).Select(i =>
            {
                var go = new GameObject("Level" + (i + 1), typeof(RectTransform), typeof(Animator), typeof(GlobalMapLevel));
                var open = Child<Button>(go).gameObject;
                // The open-state button starts hidden, so only markers that the controller opens
                // show it.
                open.SetActive(false);
                return Set(go.GetComponent<GlobalMapLevel>(), ("_highlightAnimator", go.GetComponent<Animator>()), ("_imageOpen", open),
                    ("_levelInfo", i < infos.Count ? infos[i] : Asset<LevelInfo>()), ("_ImageClosed", Child<Image>(go).gameObject), ("_starsCountImage", Child<Image>(go)));
            }).ToList();
            // The map is built inactive, so its fields are set before the controller's Unity
            // start-up callbacks run on SetActive.
            var map = Inactive("Map", typeof(GlobalMapController));
            var scroll = Child<ScrollRect>(map);
            scroll.gameObject.AddComponent<RectTransform>();
            Set(map.GetComponent<GlobalMapController>(), ("_contentScrollRect", scroll), ("_levels", _levels), ("_isCollectorMap", collector),
                ("_starSprites", Enumerable.Range(0, 4).Select(i => Picture("stars" + i)).ToList()),
                ("_starsCountText", Child<Text>(map)), ("_coinsCountText", Child<Text>(map)));
            map.SetActive(true);
        }

        private static void SwitchTo(string scene)
        {
            SceneSwitcher.Instance.SwitchScene(scene);
            // A switch that does not reach the scene within the limit of 2 fails the test.
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene, 2));
        }

        private static void ClickMarker(GlobalMapLevel level) => Press(level.GetComponentInChildren<Button>());

        /// <summary>Open markers show their stars; closed ones show the lock.</summary>
        private string Markers() => string.Join(" ", _levels.Select(l => l.LevelOpened ? l.GetComponentsInChildren<Image>(true)[1].sprite.name : "closed"));

        /// <summary>
        /// A three-star result on level 1 opens levels 1 and 2 and leaves level 3 closed, and the
        /// next unplayed level is the current one. The first click on an open marker only selects
        /// it; a second click on the selected marker loads its level and records it as last played.
        /// </summary>
        [Fact]
        public void TheMapOpensLevelsUpToTheNextUnplayedOneAndTheSecondClickLoadsALevel()
        {
            Player().AddLevelResult(new LevelResult { LevelNumber = 1, CountPlayed = 1, Star = 3, Time = 65, Score = 120, Coins = 30 });
            SwitchTo("MapGlobalScene");
            // The 3 stars appear on marker 1, marker 2 is open with no stars, and marker 3 is
            // locked.
            Assert.Equal("stars3 stars0 closed", Markers());
            Assert.Same(_levels[1], GlobalMapController.Instance.CurrentLevel);
            Assert.True(_levels[1].GetComponent<Animator>().GetBool("Show"));

            _levels[0].OnPointerEnter(null);
            Assert.True(_tooltip.activeSelf);
            // The 65 seconds of playing time are shown as 1:05, and with a single result the best
            // values equal the last ones.
            Assert.Equal("Level 1\nPlayed: 1\nTime: 1:05\nScore: 120\nBest time: 1:05\nBest score: 120\nCoins: 30", _tooltip.GetComponent<Text>().text);
            _levels[0].OnPointerExit(null);
            Assert.False(_tooltip.activeSelf);

            ClickMarker(_levels[0]);
            Engine.Step();
            Assert.Equal("MapGlobalScene", SceneManager.GetActiveScene().name);
            // The first click moves the Show highlight from level 2 to level 1 without leaving the
            // map.
            Assert.Equal((true, false), (_levels[0].GetComponent<Animator>().GetBool("Show"), _levels[1].GetComponent<Animator>().GetBool("Show")));
            ClickMarker(_levels[0]);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level01", 2));
            Assert.Equal(1, StoryLineManager.Instance.GetLevelNumber());
            Assert.False(StoryLineManager.Instance.IsCollectorLevel);
            Assert.Equal(1, Active.GetLastPlayedLevel());
        }

        /// <summary>
        /// The collector map ignores the main map's results. A result added while a collector level
        /// is loaded is stored in the collector results, and the back button returns to the
        /// collector map.
        /// </summary>
        [Fact]
        public void TheCollectorMapHasItsOwnStoryLineAndResults()
        {
            var ann = Player();
            ann.AddLevelResult(new LevelResult { LevelNumber = 1, Star = 3 });
            SwitchTo("CollectorMapGlobalScene");
            // The three stars earned on the main map do not count here, so only the first
            // collector marker is open.
            Assert.Equal("stars0 closed", Markers());

            ClickMarker(_levels[0]);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level01Collector", 2));
            Assert.True(StoryLineManager.Instance.IsCollectorLevel);
            Assert.Equal(1, StoryLineManager.Instance.GetLevelNumber());
            ann.AddLevelResult(new LevelResult { LevelNumber = 1, Star = 2 });

            Engine.Step();
            Press(Object.FindObjectOfType<SwitchingSceneMap>().GetComponent<Button>());
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "CollectorMapGlobalScene", 2));
            Assert.Equal("stars2 stars0", Markers());
            // One result is saved for each map, the main one added at the start and the collector
            // one added during the collector level.
            Assert.Equal((1, 1), (ann.GetCurrentLevelResult().Count, ann.GetCurrentLevelCollectorResult().Count));
        }

        /// <summary>The map with 50 markers, all opened from the story line's debug window.</summary>
        private void OpenAllMainLevels()
        {
            _mapLevels = 50;
            Player().AddLevelResult(new LevelResult { LevelNumber = 1, Star = 1 });
            SwitchTo("MapGlobalScene");
            Input.SetKey(KeyCode.L, true);
            Engine.Step();
            Input.SetKey(KeyCode.L, false);
            GUILayout.PressButton("open all main levels ");
            Engine.Step();
        }

        [Fact]
        public void AMarkerOpenedAgainByTheDebugWindowSelectsOnTheFirstClickAndLoadsOnTheSecond()
        {
            OpenAllMainLevels();

            ClickMarker(_levels[0]);
            // The first click only selects the marker, so the level does not load within the
            // limit.
            Assert.False(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level01", 2));
            Assert.Same(_levels[0], GlobalMapController.Instance.CurrentLevel);
            ClickMarker(_levels[0]);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level01", 2));
        }

        /// <summary>
        /// The debug window's open button gives all 50 levels a three-star result and makes the
        /// last level current. On a level that is won by a Played trigger, its "solves tasks"
        /// button makes the level complete.
        /// </summary>
        [Fact]
        public void TheStoryLineDebugWindowOpensEveryLevelAndSolvesTheLevelsTasks()
        {
            OpenAllMainLevels();
            Assert.Equal(50, Active.GetCurrentLevelResult().Count(r => r.Star == 3));
            Assert.All(_levels, l => Assert.True(l.LevelOpened));
            Assert.Same(_levels[49], GlobalMapController.Instance.CurrentLevel);

            var config = LevelKit.Config();
            config.Win(LevelKit.Trigger<RescueTeamLevelTrigger>(RescueTeamLevelEventType.Played));
            LevelKit.Level(config);
            var finished = new List<LevelEventType>();
            EventManager.Instance.AddEventListener<LevelEvent>(e => finished.Add(e.EventSubtype));
            Engine.Step();
            GUILayout.PressButton("solves tasks");
            Engine.Step();
            Assert.Contains(LevelEventType.LevelComplete, finished);
        }

        /// <summary>
        /// A Played event with 3 stars completes the first-rescue achievement and shows its popup,
        /// which hides again after a while. The three-stars-thrice count keeps its progress across
        /// a restart and completes on the third three-star play. Reopening the achievement list
        /// shows the new unlock icon.
        /// </summary>
        [Fact]
        public void AchievementsCountTheirTriggersEventsKeepProgressAndCompleteWithTheirPopup()
        {
            Player();
            var popup = Inactive("Popup", typeof(Animator), typeof(AchievementTake));
            popup.GetComponent<Animator>().AddState("Show", 1f);
            Set(popup.GetComponent<AchievementTake>(), ("_achieveImage", Child<Image>(popup)), ("_achieveName", Child<Text>(popup)));
            popup.SetActive(true);
            // Activating the popup turns it straight back off, so it stays hidden until an
            // achievement completes.
            Assert.False(popup.activeSelf);

            EventManager.Instance.DispatchEvent(new RescueTeamLevelEvent(RescueTeamLevelEventType.Played, 3, 1));
            Assert.True(popup.activeSelf);
            Assert.Equal(("FirstRescueUnlock", "AchieveFirstRescue"), (popup.GetComponentInChildren<Image>().sprite.name, popup.GetComponentInChildren<Text>().text));
            Engine.RunSeconds(2.5f);
            Assert.False(popup.activeSelf);
            // The same three-star play also adds 1 to the three-stars-thrice count.
            Assert.True(Active.GetAchievementProfile("AchieveFirstRescue").IsCompleted);
            Assert.Equal(1, Active.GetAchievementProfile("AchieveThreeStarsThrice").CurrentCount);

            // Restart reloads the game while the player's saved name and achievement progress
            // stay.
            Restart();
            Assert.Equal("Ann", Active.PlayerName);
            var completed = new List<string>();
            EventManager.Instance.AddEventListener<AchievementEvent>(e => completed.Add(e.Target.Name));
            var row = Engine.CreatePrefab("Row", typeof(AchievementUI));
            Set(row.GetComponent<AchievementUI>(), ("_achievementSprite", Child<Image>(row)), ("_achievementName", Child<Text>(row)), ("_achievementDescription", Child<Text>(row)));
            var list = Set(Inactive("List", typeof(AchievementContent)).GetComponent<AchievementContent>(), ("achievePrefab", row));
            string Icons() => string.Join(" ", list.GetComponentsInChildren<AchievementUI>().Select(r => r.GetComponentInChildren<Image>().sprite.name));
            list.gameObject.SetActive(true);
            Assert.Equal("FirstRescueUnlock ThreeStarsThriceLock", Icons());

            EventManager.Instance.DispatchEvent(new RescueTeamLevelEvent(RescueTeamLevelEventType.Played, 2, 1));
            EventManager.Instance.DispatchEvent(new RescueTeamLevelEvent(RescueTeamLevelEventType.Played, 3, 1));
            // The play with 2 stars does not count toward three stars thrice, and the next
            // three-star play only brings the count from 1 to 2.
            Assert.Empty(completed);
            EventManager.Instance.DispatchEvent(new RescueTeamLevelEvent(RescueTeamLevelEventType.Played, 3, 1));
            // The third three-star play reaches 3 and completes the achievement.
            Assert.Equal(new[] { "AchieveThreeStarsThrice" }, completed);
            // The list is hidden for a step and shown again so that it rebuilds its rows with the
            // new unlock icon.
            list.gameObject.SetActive(false);
            Engine.Step();
            list.gameObject.SetActive(true);
            Assert.Equal("FirstRescueUnlock ThreeStarsThriceUnlock", Icons());
        }

        /// <summary>
        /// Items are paid for in stars. A bought item hides its buy button and shows its purchased
        /// image, and any item dearer than the stars left cannot be bought. The shop hint shows on
        /// the first visit only, and after a restart both the purchase and the star count are kept.
        /// </summary>
        [Fact]
        public void ShopItemsBoughtWithStarsAreKeptAndItsHintShowsOnce()
        {
            Player().SetCurrentStar(6);
            var items = new[] { ("Hat", 2), ("Boat", 5) }.Select(i => Set(Asset<ShopElement>(i.Item1), ("_nameKey", i.Item1), ("_cost", i.Item2))).ToList();
            Text stars = null;
            (ShopElementUI Hat, ShopElementUI Boat, GameObject Hint) OpenShop()
            {
                var prefab = Engine.CreatePrefab("ShopElement", typeof(ShopElementUI));
                Set(prefab.GetComponent<ShopElementUI>(), ("_elementName", Child<Text>(prefab)), ("_costText", Child<Text>(prefab)), ("_description", Child<Text>(prefab)),
                    ("_elementImage", Child<Image>(prefab)), ("_purchaseButton", Child<Button>(prefab)), ("_purchasedImage", Child<Image>(prefab)));
                var shop = Inactive("Shop", typeof(ShopController));
                stars = Child<Text>(shop);
                Set(shop.GetComponent<ShopController>(), ("_shopElementPrefab", prefab), ("_starText", stars), ("_shopWindow1", shop.transform), ("_shopElements1", items));
                var hint = Inactive("Hint", typeof(ShopTooltip));
                Child<Image>(hint);
                hint.SetActive(true);
                shop.SetActive(true);
                var entries = shop.GetComponentsInChildren<ShopElementUI>();
                return (entries[0], entries[1], hint);
            }
            Button Buy(ShopElementUI entry) => entry.GetComponentInChildren<Button>(true);

            var (hat, boat, hint) = OpenShop();
            Assert.True(hint.activeSelf);
            Assert.Equal("6", stars.text);
            Press(Buy(hat));
            // The hat costs 2, so 6 stars become 4.
            Assert.Equal("4", stars.text);
            Assert.False(Buy(hat).gameObject.activeSelf);
            // The boat costs 5, more than the 4 stars left, so its button is shown but cannot be
            // pressed.
            Assert.False(Buy(boat).interactable);
            hint.GetComponent<ShopTooltip>().Close();
            Engine.RunSeconds(0.5f);
            Assert.False(hint.activeSelf);

            Restart();
            (hat, boat, hint) = OpenShop();
            // The hint was closed on the first visit, so it stays hidden after the restart.
            Assert.False(hint.activeSelf);
            Assert.Equal("4", stars.text);
            Assert.True(hat.GetComponentsInChildren<Image>(true)[1].gameObject.activeSelf);
            Assert.False(Buy(hat).gameObject.activeSelf);
            Assert.True(Buy(boat).gameObject.activeSelf);
        }

        /// <summary>
        /// Park buildings are bought with coins. A bought place shows its building sprite and a
        /// free place shows the construction sprite. A building that costs more than the coins left
        /// cannot be bought, and after a restart the park shows the same state and the bought place
        /// has no buy button.
        /// </summary>
        [Fact]
        public void ParkBuildingsBoughtWithCoinsAreKept()
        {
            Player().SetCurrentCoins(100);
            var places = new[] { ("Fountain", 60), ("Zoo", 50) }.Select(b => Set(Asset<BuildingInformation>(b.Item1), ("_buildingName", b.Item1), ("_cost", b.Item2))).ToList();
            Text coins = null, count = null;
            // Builds the tooltip, one ParkBuilding per building info and the inactive park
            // controller, then activates the controller so it reads the saved state.
            List<ParkBuilding> OpenPark()
            {
                var tooltip = Inactive("Tooltip", typeof(ParkTooltip));
                Set(tooltip.GetComponent<ParkTooltip>(), ("_tooltip", tooltip), ("_tooltipText", Child<Text>(tooltip)));
                tooltip.SetActive(true);
                var buildings = places.Select(info =>
                {
                    var go = new GameObject(info.name, typeof(Image), typeof(ParkBuilding));
                    return Set(go.GetComponent<ParkBuilding>(), ("_buildingInformation", info), ("_buyButton", Child<Button>(go)),
                        ("_constructionPlaceSprite", Picture("place")), ("_buildingSprite", Picture(info.name)));
                }).ToList();
                var park = Inactive("Park", typeof(ParkController));
                var progress = Child<Slider>(park);
                progress.maxValue = 9;
                (coins, count) = (Child<Text>(park), Child<Text>(park));
                Set(park.GetComponent<ParkController>(), ("_buildings", buildings), ("_countOfCoins", coins), ("_progressBar", progress), ("_buildingsCountText", count));
                park.SetActive(true);
                return buildings;
            }
            string Sprites(List<ParkBuilding> buildings) => string.Join(" ", buildings.Select(b => b.GetComponent<Image>().sprite.name));

            var park = OpenPark();
            park[1].OnPointerEnter(null);
            Assert.Equal("Zoo\nPrice: 50", ParkTooltip.Instance.GetComponentInChildren<Text>().text);
            Press(park[0].GetComponentInChildren<Button>());
            // Buying the fountain for 60 leaves 100 - 60 = 40 coins and one of the slider's 9
            // buildings. The fountain shows its building sprite, while the zoo still shows the
            // construction place.
            Assert.Equal(("40", "1/9", "Fountain place"), (coins.text, count.text, Sprites(park)));
            // The zoo costs 50, more than the 40 coins left, so its button cannot be pressed.
            Assert.False(park[1].GetComponentInChildren<Button>().interactable);

            Restart();
            park = OpenPark();
            Assert.Equal(("40", "1/9", "Fountain place"), (coins.text, count.text, Sprites(park)));
            // After the restart the bought fountain has no buy button at all.
            Assert.Null(park[0].GetComponentInChildren<Button>());
        }
    }
}
