/*
 * Tests for orders given on level objects, each building its own scene from LevelKit helpers
 * (resources, tasks, sites), steering it with simulated pointer input and engine steps, then
 * checking queued tasks, the context menu icons, the tooltip and highlight, and the check marks
 * and progress bars. Queued and cancelled tasks are observed through EventManager listeners or
 * Heard. Each test expects an Engine.Step after setup and after pointer moves, so the level
 * objects and UI see the new frame before any assertion runs.
 */
namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using Belmera.Common.Events;
    using Belmera.Game.LevelObject.Components.UIElementsPositions;
    using Belmera.Game.LevelObject.Components.Work;
    using Belmera.Game.TaskManagement;
    using RescueTeam.Common;
    using RescueTeam.Level;
    using RescueTeam.Level.Tutorial;
    using RescueTeam.Profiles;
    using UnityEngine;
    using UnityEngine.UI;
    using Xunit;
    using static LevelKit;
    using LevelObject = Belmera.Game.LevelObject.LevelObject;
    using Task = Belmera.Game.TaskManagement.Task;

    /// <summary>Orders given on level objects: the context menu, the tooltip and highlight, and the task marks.</summary>
    public class LevelScreensTests : LevelScreens
    {
        /// <summary>
        /// A site with one task queues it straight away and pays its cost. A site with two tasks
        /// opens the menu instead, and pressing an icon there queues that icon's task. A right
        /// click on the level UI then cancels both queued tasks and refunds them.
        /// </summary>
        [Fact]
        public void AClickQueuesTheOnlyTaskOrOpensTheMenuWhoseIconQueuesItsTask()
        {
            var money = Resource("Money");
            var rescuers = Worker("Rescuer");
            var dig = Task("Dig", Cost(money, 5), Cost(rescuers, 1));
            var burn = Task("burn", Cost(money, 1));
            Scene(Config(Stock(money, 8)), ModeType.Normal, false, dig, burn);
            var ruins = Site("Ruins", new Vector3(2, 0), dig);
            var camp = Site("Camp", new Vector3(-2, 0), dig, burn);
            var queued = new List<TaskInQueue>();
            // Only TaskQueued events are kept, so the cancellations later in the test do not land
            // in this list.
            EventManager.Instance.AddEventListener<TaskInQueueEvent>(e => { if (e.EventSubtype == TaskManagerEventType.TaskQueued) queued.Add(e.Target); });
            Engine.Step();

            Click(new Vector3(2, 0)); // Normal mode: no free rescuer yet
            Assert.Empty(queued);
            // The click starts the level clock even though nothing was queued.
            Assert.True(Level.Started);
            // A rescuer worker is made available and a step is run, so the second click on the
            // same spot can queue the dig.
            Rescuer(rescuers);
            Engine.Step();
            Click(new Vector3(2, 0));
            Assert.Equal(ruins, queued.Single().Target);
            // Dig costs 5 money, so the stock of 8 drops to 3.
            Assert.Equal(3, Level.GetResourceCount(money));

            Click(new Vector3(-2, 0));
            var icons = UnityEngine.Object.FindObjectsOfType<TaskIconUI>();
            Assert.Equal(2, icons.Length);
            // Only 3 money is left, which is below dig's price of 5, so exactly one of the two
            // buttons is interactable; the test takes that button as the burn icon.
            var burnIcon = icons.Single(i => i.GetComponentInChildren<Button>().interactable);
            burnIcon.OnPointerEnter(null);
            Assert.True(Level.IgnoreMouse);
            // The tooltip shows the task name, then a price line with the resource name and
            // amount. The amount is not coloured because 3 money covers burn's price of 1.
            Assert.Equal("burn\nPrice: $Money 1", TooltipText.text);
            // Pressing the icon queues the task, hands the mouse back to the level, hides the
            // tooltip and removes every menu icon.
            Press(burnIcon.GetComponentInChildren<Button>());
            Assert.Equal((camp, burn), (queued.Last().Target, queued.Last().Task));
            Assert.False(Level.IgnoreMouse);
            Assert.False(TooltipText.transform.parent.gameObject.activeSelf);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<TaskIconUI>());

            var cancelled = Heard<TaskInQueueEvent>();
            Input.SetMouseButton(1, true); // a right click on the level UI takes back the tasks not yet worked on
            Ui<MouseHandler>().OnPointerDown(null);
            // OrderBy uses the default culture-aware string comparison, which puts "burn" before
            // "Dig".
            Assert.Equal(new[] { burn, dig }, cancelled.Select(e => e.Target.Task).OrderBy(t => t.name));
            // After both tasks are queued the stock is 8 - 5 - 1 = 2, and refunding 5 and 1 brings
            // it back to 8.
            Assert.Equal(8, Level.GetResourceCount(money));
        }
    
        /// <summary>
        /// The canvas is narrowed from 250 to 190 while the site and its two-icon menu stay the
        /// same. The fan of icons stays unturned when it fits inside the canvas and turns 90
        /// degrees when it does not.
        /// </summary>
        [Fact]
        public void TheMenuFanTurnsOnlyWhenAnIconWouldCrossTheCanvasEdgeAndItsButtonsStandUpright()
        {
            var dig = Task("Dig");
            var burn = Task("Burn");
            Scene(Config(), ModeType.Relax, false, dig, burn);
            var canvas = (RectTransform)Menu.transform;
            canvas.sizeDelta = new Vector2(250, 600);
            Site("Camp", new Vector3(2, 0), dig, burn);
            Engine.Step();

            foreach (var (width, turn) in new[] { (250f, 0f), (190f, 90f) }) // icons at ±25 degrees reach 46 past the centre
            {
                canvas.sizeDelta = new Vector2(width, 600);
                Click(new Vector3(2, 0));
                var icons = UnityEngine.Object.FindObjectsOfType<TaskIconUI>();
                // The icons' parent carries the turn of the whole fan, compared here to 3
                // decimals.
                Assert.Equal(turn, icons[0].transform.parent.eulerAngles.z, 3);
                // A quaternion z of 0 means the button has no turn about the screen axis, so the
                // buttons are counter-rotated against the fan's turn.
                Assert.All(icons, icon => Assert.Equal(0f, icon.GetComponentInChildren<Button>().transform.rotation.z, 4));
            }
        }

        /// <summary>
        /// Hovering a site shows its name and price, and the highlight sprite tells whether the
        /// site can be ordered. Clicking when the order is not possible shows the reason in the
        /// tooltip instead. The tooltip and highlight follow stock changes while the pointer stays,
        /// and both vanish over empty ground.
        /// </summary>
        [Fact]
        public void HoverShowsTheTooltipWithItsPriceAndHighlightsAClickThatCantBeDoneSaysWhy()
        {
            var money = Resource("Money");
            var dig = Task("Dig", Cost(money, 5));
            Scene(Config(Stock(money, 3)), ModeType.Relax);
            // A Road object is placed in the scene before the sites. The Cave site, created with
            // the extra true argument, is the one that later reports PathIsBlocked.
            new GameObject("Road").AddComponent<Belmera.Game.Road.Road>();
            var highlight = Pooled("Highlight", typeof(HighlightLevelObject));
            Child<SpriteRenderer>(highlight);
            Sprite can = Picture(), cant = Picture();
            // Ui creates the selection component with its private fields set by name; the two
            // restriction lists are left empty, so no object or task is excluded.
            Ui<LevelObjectSelection>(("_canSelect", can), ("_cantSelect", cant), ("_highlightGameObject", highlight),
                ("_restrictedLevelObjects", new List<LevelObject>()), ("_restrictedTasks", new List<Task>()));
            Site("Ruins", new Vector3(2, 0), dig);
            Site("Cave", new Vector3(-2, 0), true, Task("Search"));
            Engine.Step();

            PointAt(new Vector3(2, 0));
            Engine.Step();
            // A stock of 3 is below the price of 5, so the amount is wrapped in a red colour tag.
            Assert.Equal("Ruins \nPrice: $Money <color=#ff0000ff>5</color> ", TooltipText.text);
            var shown = UnityEngine.Object.FindObjectOfType<HighlightLevelObject>();
            Assert.Equal(cant, shown.GetComponentInChildren<SpriteRenderer>().sprite);
            Assert.Equal(new Vector3(2, 0), shown.transform.position);
            // The expected scale of the highlight is 2.1 on x.
            Assert.Equal(2.1f, shown.transform.localScale.x, 3);
            Level.ModifyResourceCount(money, 1);
            Click(new Vector3(2, 0));
            // The stock is now 4, so the tooltip reports the missing amount, 5 - 4 = 1, in red.
            Assert.Equal("NeedMore: $Money<color=#ff0000ff>1</color>", TooltipText.text);
            Level.ModifyResourceCount(money, 1);
            // At 5 money the price loses its colour tag and the highlight switches to the "can"
            // sprite. Both changes happen without any new pointer move.
            Assert.Equal("Ruins \nPrice: $Money 5 ", TooltipText.text);
            Assert.Equal(can, shown.GetComponentInChildren<SpriteRenderer>().sprite);

            PointAt(new Vector3(-2, 0));
            Engine.Step();
            // Exactly one pooled highlight is in use, so moving the pointer to the cave does not
            // leave the ruins' highlight behind.
            Assert.Single(Taken(highlight));
            Assert.Equal(cant, UnityEngine.Object.FindObjectOfType<HighlightLevelObject>().GetComponentInChildren<SpriteRenderer>().sprite);
            Click(new Vector3(-2, 0));
            Assert.Equal("PathIsBlocked", TooltipText.text);
            PointAt(new Vector3(0, 5));
            Engine.Step();
            Assert.False(TooltipText.transform.parent.gameObject.activeSelf);
            Assert.Null(UnityEngine.Object.FindObjectOfType<HighlightLevelObject>());
        }
    
        /// <summary>
        /// The arrow tutorial is shown once money reaches 2, and it points at the object tagged
        /// "house". While it is shown, hovering any other object gives no highlight, even when
        /// resources change. Hovering the house itself is still highlighted.
        /// </summary>
        [Fact]
        public void WhileAnArrowTutorialShowsAnotherHoveredObjectStaysUnhighlightedAsResourcesChange()
        {
            var money = Resource("Money");
            var config = Config(Stock(money, 1));
            var arrow = Hint(ResourceAtLeast(money, 2), LevelTutorial.TypeOftutorial.WithArrow, "ClickTheHouse", "house");
            config.Tutorial.Add(arrow);
            Scene(config, ModeType.Relax, true);
            var highlight = Pooled("Highlight", typeof(HighlightLevelObject));
            Child<SpriteRenderer>(highlight);
            Ui<LevelObjectSelection>(("_canSelect", Picture()), ("_cantSelect", Picture()), ("_highlightGameObject", highlight),
                ("_restrictedLevelObjects", new List<LevelObject>()), ("_restrictedTasks", new List<Task>()));
            Site("Ruins", new Vector3(-2, 0), Task("Fix"));
            Site("House", new Vector3(2, 0), Task("Fix"));
            Engine.Step();
            // The stock goes from 1 to 2, which meets the hint's ResourceAtLeast condition and
            // makes it the current tutorial.
            Level.ModifyResourceCount(money, 1);
            Assert.Equal(arrow, TutorialController.Instance.CurrentTutorial);

            PointAt(new Vector3(-2, 0));
            Engine.Step();
            // A resource change while hovering the ruins must not bring its highlight back.
            Level.ModifyResourceCount(money, 1);
            Assert.Empty(Taken(highlight));
            PointAt(new Vector3(2, 0));
            Engine.Step();
            Assert.Equal(new Vector3(2, 0), Taken(highlight).Single().transform.position);
        }

        /// <summary>
        /// The shed's task puts a pooled check mark on the shed. Queuing build on the house fires
        /// the "house" trigger and moves the house into the Building state. There its one-second
        /// work runs without workers, under a pooled progress bar. When the work finishes, the bar
        /// goes back to the pool and the firework set for the Building state appears.
        /// </summary>
        [Fact]
        public void AQueuedTaskGetsACheckMarkThenAProgressBarWhileItsWorkRunsAllFromThePool()
        {
            var wood = Resource("Wood");
            var build = Task("Build", Cost(wood, 2));
            var repair = Task("Repair");
            Scene(Config(Stock(wood, 9)), ModeType.Relax);
            var check = Pooled("Check");
            var bar = Pooled("Bar", typeof(ProgressBar));
            Engine.Set(bar.GetComponent<ProgressBar>(), "_filledImage", Child<Image>(bar));
            Ui<CheckMarkDrawer>(("_checkIcon", check), ("excludeTask", new List<Task>()));
            Ui<TaskProgressDrawer>(("_progressBar", bar), ("_levelObjectException", new List<LevelObject>()), ("exceptionCachableID", new List<long>()));
            // The trigger fires on the first TaskQueued event for an object tagged "house" and
            // drives the Idle to Building transition.
            var started = Trigger<TaskTrigger>(TaskManagerEventType.TaskQueued, 1, "house");
            var prefab = Prefab("House", new[] { "house" }, State("Idle", new[] { build }, Transition(started, "Building")), State("Building", new[] { repair }));
            var work = ComponentState<WorkComponentState>(WorkStateType.WorkStartsWithoutWorkers, "Building");
            prefab.AddComponent<WorkComponent, WorkComponentState>(Engine.Set(work, "_workTime", 1f));
            var firework = Firework();
            // The firework is placed as a UI element of the Building state, offset by 0 and 1.
            prefab.AddComponent<UIElementsPositionsComponent, UIElementsPositionsComponentState>(Marks("Building", At(firework, 0, 1)));
            Ui<ConstructionCompleteDrawer>(("_fireworkPrefab", firework));
            var house = Place(prefab, new Vector3(3, 1));
            var shed = Site("Shed", new Vector3(-3, 1), repair);
            Engine.Step();

            Click(new Vector3(-3, 1));
            // The shed's only task is queued on click, so the check mark is taken from the pool
            // and set at the shed's position.
            Assert.Equal(new Vector3(-3, 1), Taken(check).Single().transform.position);
            TaskManager.Instance.AddTask(house, build);
            Engine.Step();
            // The house's queued build adds no second check mark; the one on the shed is still the
            // only one out.
            Assert.Single(Taken(check));
            Assert.Single(Taken(bar));
            var progress = UnityEngine.Object.FindObjectOfType<ProgressBar>();
            Assert.Equal(new Vector3(3, 1), progress.transform.position);
            Engine.RunSeconds(0.5f);
            // Half of the one-second work time should give progress near 0.5, with slack for frame
            // steps.
            Assert.InRange(progress.NormalizedProgress, 0.3f, 0.7f);
            Engine.RunSeconds(0.7f);
            // 0.5 + 0.7 = 1.2 seconds exceeds the work time of 1, so the bar has gone back to the
            // pool.
            Assert.Empty(Taken(bar));
            Assert.NotEmpty(Taken(firework));
            Assert.Single(Taken(check));
        }

        /// <summary>
        /// A progress bar is still drawn for work that starts after the drawer's object has been
        /// turned off and on again. The house's build work takes one second, so half a second in
        /// its progress lies near 0.5.
        /// </summary>
        [Fact]
        public void TheProgressDrawerDisabledAndEnabledAgainStillDrawsTheBars()
        {
            var wood = Resource("Wood");
            var build = Task("Build", Cost(wood, 2));
            Scene(Config(Stock(wood, 9)), ModeType.Relax);
            var bar = Pooled("Bar", typeof(ProgressBar));
            Engine.Set(bar.GetComponent<ProgressBar>(), "_filledImage", Child<Image>(bar));
            var drawer = Ui<TaskProgressDrawer>(("_progressBar", bar), ("_levelObjectException", new List<LevelObject>()), ("exceptionCachableID", new List<long>()));
            var started = Trigger<TaskTrigger>(TaskManagerEventType.TaskQueued, 1, "house");
            var prefab = Prefab("House", new[] { "house" }, State("Idle", new[] { build }, Transition(started, "Building")), State("Building"));
            var work = ComponentState<WorkComponentState>(WorkStateType.WorkStartsWithoutWorkers, "Building");
            prefab.AddComponent<WorkComponent, WorkComponentState>(Engine.Set(work, "_workTime", 1f));
            var house = Place(prefab, new Vector3(3, 1));
            Engine.Step();

            drawer.gameObject.SetActive(false);
            drawer.gameObject.SetActive(true);
            TaskManager.Instance.AddTask(house, build);
            Engine.RunSeconds(0.5f);

            Assert.InRange(Taken(bar).Single().GetComponent<ProgressBar>().NormalizedProgress, 0.3f, 0.7f);
        }
    }
}
