/*
 * Tests level objects built with LevelKit: state transitions fired by resource triggers, the
 * prefab pool, state triggers on win goals, bonuses, audio and tween components, and Y sorting.
 * Each test builds a level scene and prefabs, places instances through PrefabsCache, and advances
 * frames or seconds with Engine. It then checks the events, states and values that result. Several
 * assertions follow ModifyResourceCount with no step, so a transition caused by a resource change
 * takes effect within that call. Listeners are added to EventManager before placement so that the
 * first state announcements are captured.
 */
namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using Belmera.Common.Audio;
    using Belmera.Common.Events;
    using Belmera.Game.Bonuses;
    using Belmera.Game.Bonuses.LevelObjectBonuses;
    using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
    using Belmera.Game.Level;
    using Belmera.Game.LevelObject;
    using Belmera.Game.LevelObject.Components.AudioComponent;
    using Belmera.Game.LevelObject.Components.BonusActivator;
    using Belmera.Game.LevelObject.Components.LevelResourceLimitModifier;
    using Belmera.Game.LevelObject.Components.Tween;
    using Belmera.Game.Resources;
    using Belmera.Game.Sorting;
    using Belmera.Game.TaskManagement;
    using Belmera.Utils.Cache;
    using DG.Tweening;
    using UnityEngine;
    using Xunit;
    using static LevelKit;
    using LevelObject = Belmera.Game.LevelObject.LevelObject;

    public class LevelObjectTests : TestBase
    {
        [Fact]
        public void TriggeredTransitionChangesStateAndSwitchesItsComponentsWhichMoveALimitAndUndoIt()
        {
            var fire = Resource("Fire");
            var beds = Resource("Beds");
            // Beds start at 0 with limit 2. While the hospital is Open its component adds 3, so
            // the limit rises to 5, then falls back to 2 when the hospital burns.
            var level = Level(Config(Stock(beds, 0, limit: 2)));
            var prefab = Prefab("Hospital", new[] { "hospital" }, State("Open", Transition(ResourceAtLeast(fire, 1), "Burned")), State("Burned"));
            var opened = ComponentState<LevelResourceLimitModifierComponentState>(LevelResourceLimitModifierComponentStateType.OnlyWhenActive, "Open");
            prefab.AddComponent<LevelResourceLimitModifierComponent, LevelResourceLimitModifierComponentState>(
                Engine.Set(opened, "_resourceLimitsModifiers", new List<ResourceValue> { Value(beds, 3) }));
            var states = new List<string>();
            var limits = new List<int>();
            // Records, in order, each announced state and each new limit.
            EventManager.Instance.AddEventListener<LevelObjectEvent>(e => { if (e.EventSubtype == LevelObjectEventType.StateChanged) states.Add(e.Target.CurrentStateName); });
            EventManager.Instance.AddEventListener<ResourceValueEvent>(e => { if (e.EventSubtype == ResourceValueEventType.ResourceLimitChanged) limits.Add(((LimitedResourceValue)e.Target).ResourceLimit); });

            var hospital = Place(prefab);
            // One step lets the placed object take its first state, which switches the component
            // on.
            Engine.Step();
            var component = hospital.GetComponent<LevelResourceLimitModifierComponent>();
            Assert.True(component.Active);
            // Fire at 1 meets ResourceAtLeast(fire, 1), which moves the hospital from Open to
            // Burned during this call.
            level.ModifyResourceCount(fire, 1);

            Assert.False(component.Active);
            Assert.Equal(new[] { "Open", "Burned" }, states);
            Assert.Equal(new[] { 5, 2 }, limits);
        }

        [Fact]
        public void StatesWhoseTransitionsAlreadyHoldAreEachAnnouncedInTurnAndAnEndingOneFreesTheObject()
        {
            var key = Resource("Key");
            // The key is already in stock, so every transition below holds as soon as its state
            // starts.
            Level(Config(Stock(key, 1)));
            var gate = Prefab("Gate", new[] { "gate" }, State("Closed", Transition(ResourceAtLeast(key, 1), "Opening")),
                State("Opening", Transition(ResourceAtLeast(key, 1), "Open")), State("Open"));
            // The transition's target state name is empty; the test expects the rubble to end up
            // inactive.
            var rubble = Prefab("Rubble", new[] { "rubble" }, State("Lying", Transition(ResourceAtLeast(key, 1), "")));
            gate.AddComponent<Animator>();
            rubble.AddComponent<Animator>();
            var states = new List<string>();
            EventManager.Instance.AddEventListener<LevelObjectEvent>(e => { if (e.EventSubtype == LevelObjectEventType.StateChanged) states.Add(e.Target.CurrentStateName); });
            var opened = Place(gate);
            var cleared = Place(rubble);

            Engine.Step();

            // Within one step the gate passes through all three of its states, each one announced,
            // before the rubble's first state.
            Assert.Equal(new[] { "Closed", "Opening", "Open", "Lying" }, states);
            Assert.Equal("Open", opened.CurrentState.Name);
            Assert.False(cleared.gameObject.activeSelf);
        }

        [Fact]
        public void TransitionToAnotherPrefabTakesItFromThePoolAndFreesThisOne()
        {
            var fire = Resource("Fire");
            var level = Level();
            var ruin = Prefab("Ruin", new[] { "ruin" }, State("Cold"), State("Smoking"));
            var house = Prefab("House", new[] { "house" }, State("Idle", Transition(ResourceAtLeast(fire, 1), "Smoking", ruin)));
            // The transition takes a Ruin instance from the pool at the house's position, (3, 1),
            // and frees the house.
            var placed = Place(house, new Vector3(3, 1));
            Engine.Step();

            level.ModifyResourceCount(fire, 1);
            Engine.Step();

            // FindObjectsOfType returns only active objects, so the freed house is not counted.
            var smoking = Assert.Single(Object.FindObjectsOfType<LevelObject>());
            Assert.Equal(("Ruin(Clone)", "Smoking", new Vector3(3, 1)), (smoking.name, smoking.CurrentState.Name, smoking.transform.position));
            Assert.False(placed.gameObject.activeSelf);
            // The freed instance is the one handed out for the next house.
            Assert.Same(placed, Place(house));
        }

        [Fact]
        public void PoolHandsOutInstancesPerPrefabAndFreedOnesComeBack()
        {
            Level();
            var house = Prefab("House", new[] { "house" }, State("Idle")).GetComponent<CachablePrefab>();
            var tree = Prefab("Tree", new[] { "tree" }, State("Idle")).GetComponent<CachablePrefab>();
            var cache = PrefabsCache.Instance;
            var first = cache.GetCachedInstanceForPrefab(house);
            var second = cache.GetCachedInstanceForPrefab(house);
            var aTree = cache.GetCachedInstanceForPrefab(tree);
            // Makes an instance outside the pool; freeing it below hands it to the pool for its
            // prefab.
            var loose = Object.Instantiate(tree.gameObject);

            cache.FreeCachedInstance(first.GetComponent<CachablePrefab>());
            cache.FreeCachedInstance(loose.GetComponent<CachablePrefab>());

            Assert.False(first.activeSelf);
            Assert.NotSame(first, second);
            // The freed house comes back, active again, as the next house instance.
            Assert.Same(first, cache.GetCachedInstanceForPrefab(house));
            Assert.True(first.activeSelf);
            var trees = new[] { cache.GetCachedInstanceForPrefab(tree), cache.GetCachedInstanceForPrefab(tree) };
            // The two tree requests get the freed loose copy, and never the tree still in use.
            Assert.Contains(loose, trees);
            Assert.DoesNotContain(aTree, trees);
            // Even the loose copy keeps the Tree(Clone) name that Instantiate gave it.
            Assert.All(trees, t => Assert.Equal("Tree(Clone)", t.name));
        }

        [Fact]
        public void StateTriggersCountTheTaggedObjectsEnteringTheListedStates()
        {
            var fire = Resource("Fire");
            var config = Config();
            // Sets four win goals: the house entering Burned, the barn being in Burned, and,
            // through _onExitFromThatStates, the house leaving Idle and the barn leaving Idle.
            var entered = config.Win(StateTrigger<LevelObjectStateTrigger>("house", "Burned"));
            var holds = config.Win(StateTrigger<LevelObjectStateConditionTrigger>("barn", "Burned"));
            var left = config.Win(Engine.Set(StateTrigger<LevelObjectStateTrigger>("house", "Idle"), "_onExitFromThatStates", true));
            var gone = config.Win(Engine.Set(StateTrigger<LevelObjectStateConditionTrigger>("barn", "Idle"), "_onExitFromThatStates", true));
            var events = new List<LevelEventType>();
            var level = Level(config);
            EventManager.Instance.AddEventListener<LevelEvent>(e => events.Add(e.EventSubtype));
            var burn = Transition(ResourceAtLeast(fire, 1), "Burned");
            // Both prefabs share one burn transition; the barn is placed before the level starts
            // running.
            Place(Prefab("Barn", new[] { "barn" }, State("Idle", burn), State("Burned")), new Vector3(3, 0));
            Engine.Run(2);
            // The house comes after the level has started, so its triggers have no fixed target.
            Place(Prefab("House", new[] { "house" }, State("Idle", burn), State("Burned")));
            Engine.Run(2);
            // No goal completes while both objects sit in Idle.
            Assert.False(entered.IsComplete || holds.IsComplete || left.IsComplete || gone.IsComplete);

            level.ModifyResourceCount(fire, 1);

            // One fire change burns both objects and completes all four goals, and the level
            // announces LevelComplete exactly once.
            Assert.Equal((true, true, true, true), (entered.IsComplete, holds.IsComplete, left.IsComplete, gone.IsComplete));
            Assert.Equal(new[] { LevelEventType.LevelComplete }, events);
        }

        [Fact]
        public void ActivatedBonusDeductsItsCostsSpeedsUpTheObjectsItNamesAndEndsAfterItsDuration()
        {
            var money = Resource("Money");
            var crew = Worker("Crew");
            // Starts with money 10 and one crew worker. The bonus costs 4 money and 1 crew, lasts
            // 2 s, and speeds up the named house prefab by 1.5 while it is Idle.
            var level = Level(Config(Stock(money, 10), Stock(crew, 1)));
            var house = Prefab("House", new[] { "house" }, State("Idle"));
            var named = Engine.Set(new AffectedLevelObject(), "_targetGameObject", house);
            var bonus = Asset<WorkSpeedBonus>("Faster");
            Engine.Set(bonus, "_duration", 2f);
            Engine.Set(bonus, "_speedModifier", 1.5f);
            Engine.Set(bonus, "_costs", new List<TaskCost> { Cost(money, 4), Cost(crew, 1) });
            Engine.Set(bonus, "_affectedLevelObjects", new List<AffectedLevelObject> { Engine.Set(named, "_levelObjectStatesList", States("Idle")) });
            var station = Prefab("Station", new[] { "station" }, State("On"));
            station.AddComponent<BonusActivatorComponent, BonusActivatorComponentState>(
                Engine.Set(ComponentState<BonusActivatorComponentState>(BonusActivatorComponentStateType.OnlyActivate, "On"), "_bonuses", new List<Bonus> { bonus }));
            // The post also activates the bonus in On, but it leaves On at once because money is
            // already at least 1.
            var passing = Prefab("Post", new[] { "post" }, State("On", Transition(ResourceAtLeast(money, 1), "Off")), State("Off"));
            passing.AddComponent<BonusActivatorComponent, BonusActivatorComponentState>(
                Engine.Set(ComponentState<BonusActivatorComponentState>(BonusActivatorComponentStateType.OnlyActivate, "On"), "_bonuses", new List<Bonus> { bonus }));
            var aHouse = Place(house);
            var tree = Place(Prefab("Tree", new[] { "tree" }, State("Idle")));
            Place(station);
            Place(passing);
            Engine.Run(3);

            // Only one bonus is active: money drops once, to 10 - 4 = 6, and crew reads 1 again.
            var active = Assert.Single(level.GetBonuses<WorkSpeedBonus>());
            Assert.Equal((6f, 1f), (level.GetResourceCount(money), level.GetResourceCount(crew)));
            // The bonus reaches instances of the named house prefab, but not the tree.
            Assert.Equal((true, false), (active.IsLevelObjectAffected(aHouse), active.IsLevelObjectAffected(tree)));
            // The bonus is still active 1.5 s later and gone after one more second, past its 2 s
            // duration.
            Engine.RunSeconds(1.5f);
            Assert.Single(level.GetBonuses<Bonus>());
            Engine.RunSeconds(1);
            Assert.Empty(level.GetBonuses<Bonus>());
        }

        [Fact]
        public void SceneMusicLoopsAndAStateSoundsItsClipsWhileItLasts()
        {
            var manager = Make<AudioManager>();
            var theme = Clip("Theme", 60);
            // Music plays at its own 0.8 volume times the manager's music volume of 0.5, which
            // gives the 0.4 checked below.
            On<SceneMusic>(new GameObject("Music"), ("_musicClip", theme), ("_musicVolume", 0.8f));
            manager.SetMusicVolume(0.5f);

            var fire = Resource("Fire");
            var level = Level();
            var siren = Sound("Siren", 1, 0.5f, loopDelay: 0);
            var crash = Sound("Crash", 0.5f, 0.5f, loopDelay: -1);
            var prefab = Prefab("Truck", new[] { "truck" }, State("Alarm", Transition(ResourceAtLeast(fire, 1), "Quiet")), State("Quiet"));
            prefab.AddComponent<AudioComponent, AudioComponentState>(
                Engine.Set(ComponentState<AudioComponentState>(AudioComponentStateType.Base, "Alarm"), "_audioDataList", new List<AudioData> { siren, crash }));
            var truck = Place(prefab);
            Engine.Run(3);
            manager.SetSoundVolume(0.5f);
            var sources = manager.GetComponents<AudioSource>();
            Assert.Equal((theme, true, true, 0.4f), (sources[0].clip, sources[0].loop, sources[0].isPlaying, sources[0].volume));
            // The siren's source volume of 0.25 is the 0.5 given to Sound times the sound volume
            // of 0.5.
            Assert.Equal((siren.Sound, true, 0.25f), (sources[1].clip, sources[1].isPlaying, sources[1].volume));

            Engine.RunSeconds(1.5f);
            // After 1.5 s the siren is still on its source, and the third source holds no clip.
            Assert.Equal((siren.Sound, true, null), (sources[1].clip, sources[1].isPlaying, sources[2].clip));
            level.ModifyResourceCount(fire, 1);
            // The stopped siren's source goes to the next sound, which plays once through without the siren's loop.
            var horn = Sound("Horn", 2);
            // PlaySound returns the source it used, which here is the one the siren held.
            Assert.Same(sources[1], manager.PlaySound(horn));
            Engine.RunSeconds(1.5f);
            Assert.Same(horn.Sound, sources[1].clip);
            // The horn is 1.5 s in, checked to one decimal place.
            Assert.Equal(1.5f, sources[1].time, 1);
            Engine.RunSeconds(1f);
            // After 2.5 s the horn has ended, and its source is empty and idle rather than
            // looping.
            Assert.Equal((null, false), (sources[1].clip, sources[1].isPlaying));

            // A sound stopped early leaves its source whole to the next one.
            var sounds = truck.GetComponent<AudioComponent>();
            sounds.PlaySound(horn);
            Engine.RunSeconds(0.5f);
            // The component stops the horn after 0.5 s.
            sounds.StopSound(horn);
            var bell = Sound("Bell", 2);
            Assert.Same(sources[1], manager.PlaySound(bell));
            Engine.RunSeconds(1.8f);
            // The bell is still playing 1.8 s in, so nothing left over from the stopped horn cuts
            // it short.
            Assert.Equal((bell.Sound, true), (sources[1].clip, sources[1].isPlaying));
        }

        [Fact]
        public void TweenComponentPlaysItsStateTweenAndTheObjectIsSortedWhereItLands()
        {
            Level();
            var prefab = Prefab("Crate", new[] { "crate" }, State("Flying"));
            prefab.AddComponent<TweenComponent, TweenComponentState>(
                Engine.Set(ComponentState<TweenComponentState>(TweenComponentStateType.Base, "Flying"), "_scriptableTween", Asset<Drop>("Drop")));
            new GameObject("Sprite").AddComponent<SpriteRenderer>().transform.SetParent(prefab.transform);
            // The sorter is expected to set the child sprite's order from where the crate ends up.
            prefab.AddComponent<SimpleYSorter>();
            var tweens = new List<TweenComponentEventType>();
            EventManager.Instance.AddEventListener<TweenComponentEvent>(e => tweens.Add(e.EventSubtype));
            var crate = Place(prefab, new Vector3(0, 1));
            Engine.RunSeconds(0.5f);
            // Half a second in, the tween has started but not completed.
            Assert.Equal(new[] { TweenComponentEventType.TweenStart }, tweens);

            Engine.RunSeconds(1);

            // Drop moves the crate 2 down over 1 s, from (0, 1) to (0, -1), where the sprite's
            // sorting order is 100.
            Assert.Equal(new Vector3(0, -1), crate.transform.position);
            Assert.Equal(100, crate.GetComponentInChildren<SpriteRenderer>().sortingOrder);
            Assert.Equal(new[] { TweenComponentEventType.TweenStart, TweenComponentEventType.TweenComplete }, tweens);
        }

        /// <summary>
        /// A test tween that appends one 1 s move of 2 units down from the component's current
        /// position.
        /// </summary>
        class Drop : ScriptableTween
        {
            public override Sequence GetTweenSequenceFor(TweenComponent tweenComponent) =>
                DOTween.Sequence().Append(tweenComponent.transform.DOMove(tweenComponent.transform.position + new Vector3(0, -2), 1));
        }

        /// <summary>
        /// Builds a trigger that needs one StateChanged event from an object carrying tag, counting
        /// only the listed states.
        /// </summary>
        static T StateTrigger<T>(string tag, params string[] states) where T : TriggerWithLevelObject<LevelObjectEvent, LevelObjectEventType, LevelObject> =>
            Engine.Set(Trigger<T>(LevelObjectEventType.StateChanged, 1, tag), "_targetLevelObjectState", States(states));
    }
}
