/*
 * LevelScreens is the base for the screen tests. Scene builds a level for a Tester profile, with a
 * task manager, a tutorial controller, a tooltip and a context menu. Scene stores the level, the
 * menu and the tooltip text in fields that the derived tests read after they call it. Static
 * helpers build pooled prefabs, placed sites and workers, fireworks, tutorial hints, timed
 * configs, the win window with its dialog and comics, and a window stack holding the level UI.
 * FromMap enters a level through the story line of a map scene. Near lets xUnit compare vectors
 * and float pairs within a tolerance.
 */
namespace RescueTeam.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Belmera.Common.Audio;
    using Belmera.Common.SceneManagement;
    using Belmera.Common.Triggers;
    using Belmera.Game.LevelObject.Components.Tooltip;
    using Belmera.Game.LevelObject.Components.UIElementsPositions;
    using Belmera.Game.LevelObject.Components.Work;
    using Belmera.Game.LevelObject.Components.Work.Waypoint;
    using Belmera.Game.LevelObject.Components.Worker;
    using Belmera.Game.Resources;
    using Belmera.Game.TaskManagement;
    using Belmera.Utils.Cache;
    using Belmera.Utils.Tags;
    using RescueTeam.Level;
    using RescueTeam.Level.Dialog;
    using RescueTeam.Level.GlobalMap;
    using RescueTeam.Level.Tutorial;
    using RescueTeam.Level.Win;
    using RescueTeam.Profiles;
    using RescueTeam.UI;
    using TMPro;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using Xunit;
    using static LevelKit;
    using static SimulationKit;
    using LevelObject = Belmera.Game.LevelObject.LevelObject;
    using Task = Belmera.Game.TaskManagement.Task;

    /// <summary>The level scene's screens built from the real classes, over a LevelKit level, with the player's profile.</summary>
    public abstract class LevelScreens : MetaTestBase
    {
        /// <summary>
        /// Set by Scene, and null until it runs.
        /// </summary>
        protected RescueTeamLevel Level;
        protected LevelContextMenu Menu;
        /// <summary>
        /// The plain Text of the tooltip box, so tests can read what the tooltip shows.
        /// </summary>
        protected Text TooltipText;

        /// <summary>A prefab for the PrefabsCache with its own prefab id.</summary>
        protected static GameObject Pooled(string name, params Type[] components)
        {
            // RectTransform and CachablePrefab come first, then the caller's components. Numbered
            // then gives the prefab its id in the cache.
            var prefab = Engine.CreatePrefab(name, new[] { typeof(RectTransform), typeof(CachablePrefab) }.Concat(components).ToArray());
            Numbered(prefab);
            return prefab;
        }

        /// <summary>How many audio sources now hold the sound's clip.</summary>
        protected static int Played(AudioData sound) => UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(s => s.clip == sound.Sound);

        /// <summary>The level with its tutorial controller, task manager, context menu and tooltip, for a player in mode.</summary>
        protected RescueTeamLevel Scene(RescueTeamLevelConfig config, ModeType mode = ModeType.Normal, bool tutorial = false, params Task[] menuTasks)
        {
            // The Tester profile is the one the win test finds saved as Tester.profile.
            var player = Player("Tester");
            player.Mode = mode;
            player.Tutorial = tutorial;
            Level = LevelKit.Level(config);
            new GameObject("TaskManager").AddComponent<TaskManager>();
            var hint = new GameObject("Hint", typeof(RectTransform));
            // The hint window is parented under the tutorial controller, so the controller's
            // children include the tutorial text before the dispatcher text. The art tests take
            // the first of these Texts.
            hint.transform.SetParent(Ui<TutorialController>(("_arrow", new GameObject("Arrow", typeof(RectTransform))), ("_textWindow", hint), ("_tutorialText", Child<Text>(hint)),
                ("_dispatcherWindow", new GameObject("Dispatcher")), ("_dispatcherText", Child<Text>(hint)), ("_canvas", hint.transform)).transform);
            var box = new GameObject("TooltipBox", typeof(RectTransform));
            TooltipText = Child<Text>(box);
            // TooltipText is the same object as _simpleText, which is how tests read the tooltip.
            var tooltip = Ui<TooltipUI>(("_text", Child<TextMeshProUGUI>(box)), ("_simpleText", TooltipText), ("_tooltipGameObject", box));
            var icon = Pooled("TaskIcon", typeof(TaskIconUI));
            // The icon keeps both the button's GameObject and the Button itself, and its image
            // sits on the button.
            var button = Child<Button>(icon, "Button");
            Engine.Set(icon.GetComponent<TaskIconUI>(), "_button", button.gameObject);
            Engine.Set(icon.GetComponent<TaskIconUI>(), "_taskButton", button);
            Engine.Set(icon.GetComponent<TaskIconUI>(), "_icon", Child<Image>(button.gameObject));
            var symbols = Asset<ResourceSymbolDB>();
            // Each on-level resource gets the symbol $ followed by its name.
            symbols.Resources.AddRange(config.OnLevelResources.Select(r => new ResourceSymbol { resource = r.Resource, symbol = "$" + r.Resource.name }));
            // All of menuTasks go into a single task icon with a fresh active and disabled
            // picture.
            var taskIcon = new TaskIcon { ActiveIcon = Picture(), DisableIcon = Picture(), Tasks = menuTasks.ToList() };
            Menu = Ui<LevelContextMenu>(("_taskIconPrefab", icon), ("_tooltip", tooltip), ("_taskParent", new GameObject("Fan", typeof(RectTransform)).transform),
                ("_mainPanel", new GameObject("Panel", typeof(RectTransform)).transform), ("_tasks", new List<TaskIcon> { taskIcon }),
                ("ResourceSymbolDB", symbols), ("NamesForTasks", new LevelContextMenu.NameForTask[0]));
            // A Canvas is added to the menu object before the step that starts everything.
            Menu.gameObject.AddComponent<Canvas>();
            Engine.Step();
            return Level;
        }

        /// <summary>A placed object in state Idle with those tasks, a work component and a tooltip showing its price.</summary>
        protected static LevelObject Site(string name, Vector3 at, params Task[] tasks) => Site(name, at, false, tasks);

        /// <summary>A blocked site has a work point in Idle that no road reaches.</summary>
        protected static LevelObject Site(string name, Vector3 at, bool blocked, params Task[] tasks)
        {
            // Each site is tagged with its lowercased name, so House carries the tag house that
            // the hints and triggers look for. It starts in Idle with the given tasks and can move
            // to Done.
            var prefab = Prefab(name, new[] { name.ToLower() }, State("Idle", tasks), State("Done"));
            var point = Engine.Set(new WorkWaypoint(), "_tags", Tags("work"));
            // Only a blocked site gets a waypoint state, with one point tagged work in Idle. An
            // unblocked site gets no waypoint states at all.
            prefab.AddComponent<WorkWaypointComponent, WorkWaypointComponentState>(
                blocked ? new[] { Spots<WorkWaypointComponentState>("_waypoints", new List<WorkWaypoint> { point }, "Idle") } : new WorkWaypointComponentState[0]);
            prefab.AddComponent<WorkComponent, WorkComponentState>();
            // In Idle the tooltip uses the NeededResources tag and the site's name as its text.
            var tip = ComponentState<TooltipComponentState>(TooltipComponentStateType.Basic, "Idle");
            Engine.Set(tip, "_tags", Tags("NeededResources"));
            prefab.AddComponent<TooltipComponent, TooltipComponentState>(Engine.Set(tip, "_tooltipText", name));
            var image = new GameObject("Image");
            // An image child with a sprite 8 units high.
            image.AddComponent<SpriteRenderer>().sprite = Picture(height: 8);
            image.transform.SetParent(prefab.transform, false);
            return Place(prefab, at);
        }

        /// <summary>A free worker standing in the level, counted in its resource.</summary>
        protected static LevelObject Rescuer(WorkerResource worker)
        {
            var prefab = Prefab("Rescuer", new[] { "rescuer" }, State("Idle"));
            // The worker component is Active in Idle and counted in the given WorkerResource.
            var state = ComponentState<WorkerComponentState>(WorkerComponentStateType.Active, "Idle");
            prefab.AddComponent<WorkerComponent, WorkerComponentState>(Engine.Set(state, "_resource", worker));
            return Place(prefab, new Vector3(-5, -3));
        }

        /// <summary>A pooled firework that plays once and hides.</summary>
        protected static GameObject Firework()
        {
            var firework = Pooled("Firework", typeof(Animator), typeof(WinFirework));
            // A single half-second animator state, flagged true.
            firework.GetComponent<Animator>().AddState("effect_firework", 0.5f, true);
            Engine.Set(firework.GetComponent<WinFirework>(), "animator", firework.GetComponent<Animator>());
            return firework;
        }

        /// <summary>
        /// Places prefab at (x, y) with scale one.
        /// </summary>
        protected static UIElementPosition At(GameObject prefab, float x, float y) =>
            Engine.Set(Engine.Set(Engine.Set(new UIElementPosition(), "_elementPrefab", prefab), "_elementPosition", new Vector3(x, y)), "_elementScale", Vector3.one);

        /// <summary>Where the object's icons go in a level-object state.</summary>
        protected static UIElementsPositionsComponentState Marks(string state, params UIElementPosition[] marks) =>
            Engine.Set(ComponentState<UIElementsPositionsComponentState>(UIElementsPositionsComponentStateType.Basic, state), "_elementsPositions", marks.ToList());

        /// <summary>A level tutorial that opens on the trigger, with its text key and the tags of the objects it points at.</summary>
        protected static LevelTutorial Hint(BaseTrigger open, LevelTutorial.TypeOftutorial type, string key, params string[] tags)
        {
            // open may be null, as for the art test's welcome hint that is showing from the start.
            var hint = Engine.Set(new LevelTutorial(), "_trigger", open);
            Engine.Set(hint, "_typeOftutorial", type);
            Engine.Set(hint, "_tag", new TagCollection(tags));
            return Engine.Set(hint, "_textKey", key);
        }

        /// <summary>Leaves the map for the level at index of the map's story line, as the map's marker does.</summary>
        protected static void FromMap(int index, string map = "MapGlobalScene")
        {
            // The map must be the active scene before its story line is used, and it gets at most
            // one second to load.
            SceneManager.LoadScene(map);
            Engine.RunUntil(() => SceneManager.GetActiveScene().name == map, 1);
            // MapGlobalScene reads the StoryLine asset, and any other map reads
            // StoryLineCollector.
            var line = (StoryLine)Resources.Load(map == "MapGlobalScene" ? "StoryLine" : "StoryLineCollector");
            // The current scene is recorded in the story-line manager before switching, and the
            // level must be active within five seconds.
            StoryLineManager.Instance.SetCurrentScene(line.StoryLineList[index].Scene);
            SceneSwitcher.Instance.SwitchScene(line.StoryLineList[index].Scene);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == line.StoryLineList[index].Scene.SceneName, 5));
        }

        /// <summary>The end dialog, comics and win window over the scene; fireworks come from firework.</summary>
        protected LevelCompliteWindow WinWindow(out GameObject window, out GameObject firework, List<LevelComics> comics = null)
        {
            var dialog = new GameObject("Dialog", typeof(RectTransform));
            // Like the hint, the dialog window is a child of its controller, so tests find its
            // Text through DialogController.Instance.
            dialog.transform.SetParent(Ui<DialogController>(("_dialogWindow", dialog), ("_dialogImage", Child<Image>(dialog)), ("_dialogText", Child<Text>(dialog))).transform);
            var frames = new GameObject("Comics", typeof(RectTransform));
            // The comics window starts hidden, and with no list given the controller gets an empty
            // one.
            frames.SetActive(false);
            frames.transform.SetParent(Ui<ComicsController>(("_comicsWindow", frames), ("_comicsImage", Child<Image>(frames)), ("_comicsText", Child<Text>(frames)),
                ("_comics", comics ?? new List<LevelComics>())).transform);
            // The window is also stored in the local shown, because C# lambdas cannot capture an
            // out parameter and the star lambda needs the window.
            var shown = window = new GameObject("WinWindow", typeof(RectTransform), typeof(Animator));
            window.GetComponent<Animator>().AddState("WinWindow", 1, true);
            window.SetActive(false);
            firework = Firework();
            var stars = Enumerable.Range(0, 3).Select(i => Child<Image>(shown)).ToList();
            // All three stars start hidden, and the win test counts the active ones.
            stars.ForEach(star => star.gameObject.SetActive(false));
            // The firework parent has a 1024 × 768 size.
            var sizes = new GameObject("Size", typeof(RectTransform));
            ((RectTransform)sizes.transform).sizeDelta = new Vector2(1024, 768);
            // The four texts are created in the order Score, Time, Resources, Gold, which is the
            // order the win test expects them.
            return Ui<LevelCompliteWindow>(("_winWinow", window), ("_fireWorkPrefab", firework), ("_fireworkParent", sizes.transform),
                ("_scoreText", Child<Text>(window, "Score")), ("_timeText", Child<Text>(window, "Time")), ("_resourcesText", Child<Text>(window, "Resources")),
                ("_goldText", Child<Text>(window, "Gold")), ("_starParticle", new GameObject("Particle")),
                ("stars", stars));
        }

        protected static RescueTeamLevelConfig Timed(int three, int two, int one, params LimitedResourceValue[] stock)
        {
            var config = Config(stock);
            // The thresholds are level seconds: finishing by three earns three stars, by two earns
            // two stars, by one earns one star.
            Engine.Set(config, "_threeStarTime", three);
            Engine.Set(config, "_twoStarTime", two);
            return Engine.Set(config, "_oneStarTime", one);
        }

        /// <summary>The window stack with the level UI up, as LevelUIAnimation leaves it.</summary>
        protected static GameObject LevelUi(params (string Field, object Value)[] hotKeyFields)
        {
            var stack = new GameObject("Windows").AddComponent<AnimationWindow>();
            // The PauseMenuHotKey object is the level UI and is pushed as the open window, so
            // hiding it or closing the stack affects it.
            var levelUi = Ui<PauseMenuHotKey>(hotKeyFields).gameObject;
            stack.AddWindowToStack(levelUi);
            return levelUi;
        }
    }

    /// <summary>Equal within a distance.</summary>
    public class Near : IEqualityComparer<Vector3>, IEqualityComparer<(float, float)>
    {
        /// <summary>
        /// The largest distance still counted as equal.
        /// </summary>
        readonly float _tolerance;
        public Near(float tolerance) => _tolerance = tolerance;
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) <= _tolerance;
        /// <summary>
        /// A float pair is compared as a 2D point. For example, (0.5, 1) and (0.52, 0.98) are about
        /// 0.028 apart, which is within 0.05.
        /// </summary>
        public bool Equals((float, float) a, (float, float) b) => Equals(new Vector3(a.Item1, a.Item2), new Vector3(b.Item1, b.Item2));
        /// <summary>
        /// Every value gets hash 0, so hash lookups always fall through to Equals.
        /// </summary>
        public int GetHashCode(Vector3 v) => 0;
        public int GetHashCode((float, float) v) => 0;
    }
}
