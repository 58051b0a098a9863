/*
 * Xunit tests for what the level draws over its objects: pooled icons, thermometer gauges,
 * resource popups, sparkles, base hats and the fog mask. Each test first calls Scene with a
 * config, then builds prefabs and puts the drawers in with Ui<T>, whose private fields are set by
 * name. It then runs the engine so the drawers can react and checks positions and counts. Resource
 * changes through Level.ModifyResourceCount fire state transitions, and setting Level.Started
 * starts the timed producers. Pooled prefabs are checked through the instances that Taken lists.
 */
namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using Belmera.Common.Audio;
    using Belmera.Game.LevelObject.Components.Common.Areas;
    using Belmera.Game.LevelObject.Components.Producer;
    using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
    using Belmera.Game.LevelObject.Components.Producer.ObjectProducer.Waypoint;
    using Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer;
    using Belmera.Game.LevelObject.Components.UIElementsPositions;
    using Belmera.Game.LevelObject.Components.UnitsBase;
    using Belmera.Game.LevelObject.Components.UnitsBase.Waypoint;
    using Belmera.Game.LevelObject.Components.VisibilityArea;
    using Belmera.Utils.Cache;
    using Belmera.Utils.Tags;
    using RescueTeam.Common;
    using RescueTeam.Common.ResourceProducerPoppup;
    using RescueTeam.Level;
    using RescueTeam.UI;
    using UnityEngine;
    using UnityEngine.UI;
    using Xunit;
    using static LevelKit;
    using Resource = Belmera.Game.Resources.Resource;

    /// <summary>What the level draws over its objects.</summary>
    public class LevelScreensOverlayTests : LevelScreens
    {
        /// <summary>An object tagged tag producing count of resource every second once the level runs.</summary>
        static GameObject Producer(string tag, Resource resource, float count)
        {
            // The prefab has one state, "On". The producer state keeps producing in that state,
            // every _time seconds, without a gathering wait.
            var prefab = Prefab(tag, new[] { tag }, State("On"));
            var state = ComponentState<ResourceValueProducerComponentState>(BaseProducerComponentStateType.ContinuousProducingWithoutWaitGathering, "On");
            // This replaces the value list with a single entry, so each production adds exactly
            // count of resource.
            Engine.Set(state, "_resourceValues", new List<Belmera.Game.Resources.ResourceValue> { Value(resource, count) });
            // Engine.Set returns the object it was given, which is why its result can go straight
            // into AddComponent as the component state.
            prefab.AddComponent<ResourceValueProducerComponent, ResourceValueProducerComponentState>(Engine.Set(state, "_time", 1f));
            return prefab;
        }

        [Fact]
        public void ProductionPopsUpItsResourcesCountsOnTheIndicatorAndWarmsTheThermometerUntilItFliesToTheWarning()
        {
            var heat = Resource("Heat");
            Scene(Config(Stock(heat, 0)));
            // Puts an AudioManager in the scene for the start, stop and fly sounds the gauges are
            // given, which Played later counts.
            new GameObject("Audio").AddComponent<AudioManager>();
            // The popup prefab's text child is wired into _poppupText so the spawned popup has a
            // Text to write its count into.
            var popup = Engine.CreatePrefab("Popup", typeof(RectTransform), typeof(ResourcePoppup));
            Engine.Set(popup.GetComponent<ResourcePoppup>(), "_poppupText", Child<Text>(popup));
            // The popup drawer gets an empty _exceptionResources list, and heat is expected to pop
            // up below.
            Ui<ResourceProducerPoppup>(("_resourcePoppup", popup), ("_resourceSymbol", Menu.ResourceSymbolDB), ("_exceptionResources", new List<Resource>()));
            // Only the indicator's Text is kept; it starts at "0" because the heat stock is 0.
            var text = On<ResourceIndicator>(new GameObject("Heat", typeof(Text)), ("_resource", heat)).GetComponent<Text>();
            var warning = new GameObject("Warning").transform;
            // Both gauges fly to this point once heat reaches their warning value; the last assert
            // checks they end within 0.1 of it.
            warning.position = new Vector3(0, 3);
            AudioData fly = Sound("Fly"), start = Sound("Start"), stop = Sound("Stop");
            // Builds a gauge drawer for objects tagged "stove", with warning value 3 and work time
            // 10. The bar starts at from. Each production of 2 heat moves a bar by 2/10 = 0.2, so
            // the positive drawer goes 0 → 0.2 → 0.4 and the negative one goes 1 → 0.8 → 0.6.
            T Gauge<T>(float from) where T : ThermometerDrawer
            {
                var gauge = Engine.CreatePrefab("Gauge", typeof(RectTransform), typeof(ProgressBar));
                Engine.Set(gauge.GetComponent<ProgressBar>(), "_filledImage", Child<Image>(gauge)).NormalizedProgress = from;
                var thermometer = Engine.Set(Engine.Set(new Thermometer(), "_thermometerPrefab", gauge), "_tags", new TagCollection(new[] { "stove" }));
                Engine.Set(Engine.Set(thermometer, "_warningValue", 3f), "_workTime", 10f);
                return Ui<T>(("_resource", heat), ("_thermometer", thermometer), ("_warningPoint", warning), ("_fly", fly), ("_startSound", start), ("_stopSound", stop));
            }
            var drawer = Gauge<ThermometerPositiveDrawer>(0);
            var cold = Gauge<ThermometerNegativeDrawer>(1);
            // Instantiated directly instead of through Place, so the drawers must also find
            // objects that never came from the cache. The gauge is expected at this position.
            Object.Instantiate(Producer("stove", heat, 2)).transform.position = new Vector3(4, 0); // a scene object, not pooled
            // One step lets the drawers find the stove before anything runs.
            Engine.Step();

            ProgressBar bar = drawer.GetComponentInChildren<ProgressBar>(), cooling = cold.GetComponentInChildren<ProgressBar>();
            Assert.Equal((new Vector3(4, 0), 0f), (bar.transform.position, bar.NormalizedProgress));
            Assert.Equal("0", text.text);
            Level.Started = true;
            // The producer's time is 1 second, so 1.5 seconds is enough for exactly the first
            // production.
            Assert.True(Engine.RunUntil(() => text.text == "2", 1.5f));
            // Single also asserts that exactly one popup exists after one production.
            var shown = Object.FindObjectsOfType<ResourcePoppup>().Single();
            Assert.Equal("+2$Heat", shown.GetComponentInChildren<Text>().text);
            Assert.Equal(0.2f, bar.NormalizedProgress, 3);
            // No fly yet, because 2 heat is still below the warning value 3.
            Assert.Equal((2, 0), (Played(start), Played(fly))); // one for each gauge starting to move
            Assert.Equal(0.8f, cooling.NormalizedProgress, 3);
            // The second production brings heat to 4, past the warning value 3, so both gauges
            // should start flying.
            Assert.True(Engine.RunUntil(() => text.text == "4", 1.5f));
            Assert.Equal((0.4f, 0.6f), (bar.NormalizedProgress, cooling.NormalizedProgress), new Near(0.001f));
            Assert.Equal(2, Played(fly)); // both gauges reached their warnings
            // Unity's == reports a destroyed object as null, so this checks the first popup is
            // gone by now.
            Assert.True(shown == null);
            // Half a second lets both gauges travel from (4,0) to the warning at (0,3).
            Engine.RunSeconds(0.5f);
            Assert.All(new[] { bar, cooling }, gauge => Assert.Equal(warning.position, gauge.transform.position, new Near(0.1f)));
        }

        /// <summary>
        /// Single throws unless exactly one instance is listed, so every Where call also asserts
        /// there is one icon.
        /// </summary>
        static Vector3 Where(GameObject prefab) => Taken(prefab).Single().transform.position;

        [Fact]
        public void IconsGoWhereTheObjectsStatePlacesThemAndLeaveWithIt()
        {
            var meat = Resource("Meat");
            // Relax mode is passed here, unlike the other tests.
            Scene(Config(Stock(meat, 0)), Profiles.ModeType.Relax);
            GameObject animal = Pooled("Animal"), poacher = Pooled("Poacher"), upgrade = Pooled("Upgrade"), star = Pooled("Star", typeof(Animator));
            GameObject blocked = Pooled("Blocked", typeof(Animator)), repair = Pooled("Repair", typeof(Animator), typeof(RepairIconUI));
            var trust = Resource("Trust");
            var tamed = ResourceAtLeast(trust, 1);
            // The Wild state has a task costing 2 meat and moves to Tamed once trust is at least
            // 1. The meat stock starts at 0, so the task cannot be paid yet.
            var prefab = Prefab("Den", new[] { "den" }, State("Wild", new[] { Task("Tame", Cost(meat, 2)) }, Transition(tamed, "Tamed")), State("Tamed"));
            prefab.AddComponent<Belmera.Game.LevelObject.Components.Work.Waypoint.WorkWaypointComponent, Belmera.Game.LevelObject.Components.Work.Waypoint.WorkWaypointComponentState>();
            prefab.AddComponent<UIElementsPositionsComponent, UIElementsPositionsComponentState>(
                Marks("Wild", At(animal, 0, 1), At(poacher, 1, 1), At(blocked, 0, 2), At(repair, -1, 1), At(star, 0, -1)), Marks("Tamed", At(upgrade, 0, 1.5f)));
            var den = Object.Instantiate(prefab);
            den.transform.position = new Vector3(2, 2);
            Ui<AnimalsIcons>(("_animalsIcons", new List<GameObject> { animal }));
            Ui<PoacherIcon>(("_poacherIcon", poacher));
            Ui<BuildingsUpgradeLevel>(("_upgradeStarPrefab", new List<GameObject> { upgrade }));
            Ui<HumanBlockedIcons>(("_humanBlockedIcon", blocked));
            Ui<LevelObjectUiElements>(("_UIElements", new List<GameObject> { repair }));
            Ui<ResourceStars>(("_starPrefab", star));
            Engine.Run(2);

            Assert.Equal(new[] { new Vector3(2, 3), new Vector3(3, 3), new Vector3(2, 4), new Vector3(1, 3), new Vector3(2, 1) },
                new[] { animal, poacher, blocked, repair, star }.Select(Where));
            // Upgrade is placed only by Tamed, so nothing of it is out while the den is Wild.
            Assert.Empty(Taken(upgrade));
            var repairing = Taken(repair).Single().GetComponent<Animator>();
            Assert.False(repairing.GetBool("Available") || repairing.GetBool("Blocked"));
            // Adding 2 meat exactly covers the task cost. The next assert runs without stepping
            // the engine, so the icon must change during this call.
            Level.ModifyResourceCount(meat, 2);
            Assert.True(repairing.GetBool("Available"));
            Assert.Equal(1f, Taken(star).Single().GetComponent<Animator>().GetFloat("Speed"));

            // Trust 1 moves the den to Tamed, which places only the upgrade.
            Level.ModifyResourceCount(trust, 1);
            Engine.Run(2);
            // The star is left out on purpose: it stays out after the state change and goes only
            // when the den is deactivated.
            Assert.Empty(new[] { animal, poacher, blocked, repair }.SelectMany(Taken));
            Assert.Equal(new Vector3(2, 3.5f), Where(upgrade));
            den.SetActive(false);
            Assert.Empty(Taken(star));
        }

        [Fact]
        public void TheRepairIconStaysWhileTheObjectsNewStateStillPlacesIt()
        {
            var trust = Resource("Trust");
            Scene(Config(Stock(trust, 0)));
            var repair = Pooled("Repair", typeof(Animator), typeof(RepairIconUI));
            // Both states place the repair icon at the same offset, so the transition should keep
            // the instance rather than swap it.
            var prefab = Prefab("Ruin", new[] { "ruin" }, State("Broken", Transition(ResourceAtLeast(trust, 1), "Cracked")), State("Cracked"));
            prefab.AddComponent<Belmera.Game.LevelObject.Components.Work.Waypoint.WorkWaypointComponent, Belmera.Game.LevelObject.Components.Work.Waypoint.WorkWaypointComponentState>();
            prefab.AddComponent<UIElementsPositionsComponent, UIElementsPositionsComponentState>(Marks("Broken", At(repair, 0, 1)), Marks("Cracked", At(repair, 0, 1)));
            Place(prefab);
            Ui<LevelObjectUiElements>(("_UIElements", new List<GameObject> { repair }));
            Engine.Run(2);
            var icon = Taken(repair).Single();

            Level.ModifyResourceCount(trust, 1);
            Engine.Run(2);

            // Assert.Same demands the very same instance, not just one at the same spot.
            Assert.Same(icon, Taken(repair).Single());
        }

        [Fact]
        public void EveryAnimalIconLeavesWithTheStateThatPlacedItAndNoneHandedOnSince()
        {
            var trust = Resource("Trust");
            Scene(Config(Stock(trust, 0)));
            GameObject animal = Pooled("Animal"), paw = Pooled("Paw");
            // The den passes Wild → Tamed → Gone at trust 1 and 2. Place puts it at the origin, so
            // its icons land at (0,1) and (1,1).
            var den = Prefab("Den", new[] { "den" }, State("Wild", Transition(ResourceAtLeast(trust, 1), "Tamed")), State("Tamed", Transition(ResourceAtLeast(trust, 2), "Gone")), State("Gone"));
            den.AddComponent<UIElementsPositionsComponent, UIElementsPositionsComponentState>(Marks("Wild", At(animal, 0, 1), At(paw, 1, 1)));
            var lair = Prefab("Lair", new[] { "lair" }, State("Wild"));
            lair.AddComponent<UIElementsPositionsComponent, UIElementsPositionsComponentState>(Marks("Wild", At(animal, 0, 1)));
            Place(den);
            Ui<AnimalsIcons>(("_animalsIcons", new List<GameObject> { animal, paw }));
            Engine.Run(2);
            Assert.Equal(new[] { new Vector3(0, 1), new Vector3(1, 1) }, new[] { animal, paw }.Select(Where));

            Level.ModifyResourceCount(trust, 1);
            Engine.Run(2);
            // Both icons go as soon as the den leaves Wild, even though Tamed has no marks of its
            // own.
            Assert.Empty(new[] { animal, paw }.SelectMany(Taken));
            // The lair at (5,0) takes the animal icon at (5,1). The den's later move to Gone must
            // not take it from the lair.
            Place(lair, new Vector3(5, 0));
            Engine.Run(2);
            Level.ModifyResourceCount(trust, 1); // the den changes again after its icon went to the lair
            Engine.Run(2);
            Assert.Equal(new Vector3(5, 1), Where(animal));
        }

        [Fact]
        public void IconsOfAnObjectPlacedAfterTheDrawersLeaveWithTheStateThatPlacedThem()
        {
            var trust = Resource("Trust");
            Scene(Config(Stock(trust, 0)));
            GameObject animal = Pooled("Animal"), blocked = Pooled("Blocked", typeof(Animator));
            // The drawers exist before the den is placed, unlike the earlier tests.
            Ui<AnimalsIcons>(("_animalsIcons", new List<GameObject> { animal }));
            Ui<HumanBlockedIcons>(("_humanBlockedIcon", blocked));
            var prefab = Prefab("Den", new[] { "den" }, State("Wild", Transition(ResourceAtLeast(trust, 1), "Tamed")), State("Tamed"));
            prefab.AddComponent<UIElementsPositionsComponent, UIElementsPositionsComponentState>(Marks("Wild", At(animal, 0, 1), At(blocked, 0, 2)));
            Place(prefab);
            Engine.Run(2);
            // Two instances in total: one animal icon and one blocked icon.
            Assert.Equal(2, new[] { animal, blocked }.SelectMany(Taken).Count());

            Level.ModifyResourceCount(trust, 1);
            Engine.Run(2);

            Assert.Empty(new[] { animal, blocked }.SelectMany(Taken));
        }

        [Fact]
        public void APooledObjectTakenAgainInAnotherBlockedStateHoldsOneBlockedIconWhereItNowStands()
        {
            Scene(Config());
            var blocked = Pooled("Blocked", typeof(Animator));
            Ui<HumanBlockedIcons>(("_humanBlockedIcon", blocked));
            // The nest's Stuck state puts the blocked icon at (0,1) and Jammed puts it at (0,2).
            var prefab = Prefab("Nest", new[] { "nest" }, State("Stuck"), State("Jammed"));
            prefab.AddComponent<UIElementsPositionsComponent, UIElementsPositionsComponentState>(Marks("Stuck", At(blocked, 0, 1)), Marks("Jammed", At(blocked, 0, 2)));
            var nest = Place(prefab, new Vector3(1, 0));
            Engine.Run(2);

            // Frees the nest back to the cache while it still holds its icon from Stuck.
            PrefabsCache.Instance.FreeCachedInstance(nest.GetComponent<CachablePrefab>());
            // Per the test's name the nest is taken again here, now at (-1,0) and set straight to
            // Jammed.
            Place(prefab, new Vector3(-1, 0)).CurrentStateName = "Jammed";
            Engine.Run(2);

            // A single blocked icon at (-1,0) + (0,2) shows the old icon did not linger at (1,1).
            Assert.Equal((true, new Vector3(-1, 2)), (nest.gameObject.activeSelf, Where(blocked)));
        }

        [Fact]
        public void PooledTaggedObjectsGetTheThermometerAndEachProductionCountsOnce()
        {
            var heat = Resource("Heat");
            Scene(Config(Stock(heat, 0)));
            var gauge = Engine.CreatePrefab("Gauge", typeof(RectTransform), typeof(ProgressBar));
            Engine.Set(gauge.GetComponent<ProgressBar>(), "_filledImage", Child<Image>(gauge)).NormalizedProgress = 1;
            var thermometer = Engine.Set(Engine.Set(new Thermometer(), "_thermometerPrefab", gauge), "_tags", new TagCollection(new[] { "stove" }));
            // The negative gauge starts full at 1 with warning 10 and work time 10, so 4 heat
            // should take it down to 0.6.
            var cold = Ui<ThermometerNegativeDrawer>(("_resource", heat), ("_thermometer", Engine.Set(Engine.Set(thermometer, "_warningValue", 10f), "_workTime", 10f)));

            Place(Producer("stove", heat, 2), new Vector3(4, 0)); // the cache's spares are disabled before they are ever enabled
            Engine.Run(2);
            // The first stove gets a gauge at its own position.
            Assert.Equal(new Vector3(4, 0), cold.GetComponentInChildren<ProgressBar>().transform.position);
            Place(Producer("stove", heat, 2), new Vector3(-4, 0));
            Engine.Run(2);
            Level.Started = true;
            // 1.1 seconds is just over the 1-second production time, so each stove produces once.
            Engine.RunSeconds(1.1f);

            Assert.Equal(0.6f, cold.GetComponentsInChildren<ProgressBar>().Last().NormalizedProgress, 3); // 2 from each stove over a work time of 10
        }

        [Fact]
        public void AWorkFireworkTakenAgainFromThePoolEmitsAgain()
        {
            Scene(Config());
            var firework = Pooled("Burst", typeof(ParticleSystem), typeof(WorkFirework));
            Engine.Set(firework.GetComponent<WorkFirework>(), "_particleSystem", firework.GetComponent<ParticleSystem>());
            // Takes the firework from the cache by hand, so the test controls when it is out and
            // when it is shown again.
            var shown = PrefabsCache.Instance.GetCachedInstanceForPrefab(firework.GetComponent<CachablePrefab>());
            shown.GetComponent<WorkFirework>().Show();
            // After 10.5 seconds the shown firework is expected to be back in the pool.
            Engine.RunSeconds(10.5f);
            Assert.Empty(Taken(firework));

            var again = PrefabsCache.Instance.GetCachedInstanceForPrefab(firework.GetComponent<CachablePrefab>());
            again.GetComponent<WorkFirework>().Show();

            // The pool hands out the same instance again, so its emission must be switched back on
            // by the second Show.
            Assert.Same(shown, again);
            Assert.True(again.GetComponent<ParticleSystem>().enableEmission);
        }

        [Fact]
        public void TheFogMaskKeepsEachClearingsMiddleClearAndOpensNoHoleAcrossTheMapsEdge()
        {
            Scene(Config());
            // The fog stays inactive while exceptionAreas is set, so Unity has not run the mask's
            // Awake or OnEnable before the field is filled.
            var fog = Inactive("Fog", typeof(SpriteRenderer));
            var mask = fog.AddComponent(typeof(AnimalsIcons).Assembly.GetType("RescueTeam.Level.GeneratorMask"));
            Engine.Set(mask, "exceptionAreas", new List<VisibilityAreaComponent>());
            fog.SetActive(true);
            var clearing = Prefab("Clearing", new[] { "clearing" }, State("On"));
            // The clearing's visibility area affects objects tagged "victim" and has one area of
            // radius 1.
            var area = Engine.Set(ComponentState<VisibilityAreaComponentState>(AbstractAreaComponentStateType.AllObjectsInArea, "On"), "_affectedObjectsTags", new TagCollection(new[] { "victim" }));
            clearing.AddComponent<VisibilityAreaComponent, VisibilityAreaComponentState>(Engine.Set(area, "_areas", new List<Area> { Engine.Set(new Area(), "_areaRadius", 1f) }));

            Place(clearing, new Vector3(0, 0));
            // The existing comments set the scale at 10 pixels per unit with x = 0 at pixel 68. So
            // 0.8 lands on pixel 76, and a radius of 1 covers 10 pixels.
            Place(clearing, new Vector3(0.8f, 0)); // 8 pixels apart, each middle within the other's edge
            // At -6.5 the middle is pixel 68 - 65 = 3, and its 10-pixel radius runs 7 pixels past
            // pixel 0.
            Place(clearing, new Vector3(-6.5f, 0)); // 3 pixels from the left edge, its circle reaching 7 pixels past it
            Engine.Run(2);

            // The mask texture is read through reflection from the private _maskTexture field.
            var texture = (Texture2D)mask.GetType().GetField("_maskTexture", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mask);
            Assert.Equal((0f, 0f), (texture.GetPixel(68, 38).a, texture.GetPixel(76, 38).a));
            // Pixel 133 is 65 pixels right of the middle, mirroring the left clearing. It must
            // stay opaque, so the circle crossing the left edge did not come out on the right.
            Assert.Equal(1f, texture.GetPixel(133, 38).a); // the right edge stays fogged
        }

        [Fact]
        public void AProducedObjectSparklesAtTheProducersExitAndWhereItAppears()
        {
            Scene(Config());
            // The road component is present for the exit waypoint, whose possible way tags are
            // "road".
            new GameObject("Road").AddComponent<Belmera.Game.Road.Road>();
            var sparkle = Pooled("Sparkle", typeof(ParticleSystem), typeof(WorkStars));
            Engine.Set(sparkle.GetComponent<WorkStars>(), "_particleSystem", sparkle.GetComponent<ParticleSystem>());
            var crate = Prefab("Crate", new[] { "crate" }, State("Lying"));
            crate.AddComponent<UIElementsPositionsComponent, UIElementsPositionsComponentState>(Marks("Lying", At(sparkle, 0, 0)));
            var camp = Prefab("Camp", new[] { "camp" }, State("On"));
            var exit = ComponentState<ObjectProducerWaypointComponentState>(Belmera.Game.LevelObject.Components.Common.Waypoints.AbstractWaypointsComponentStateType.UnlockByAnyWaypoint, "On");
            // The exit sits 1 unit right of the camp, so with the camp at (-2,0) it is at (-1,0).
            var point = Engine.Set(Engine.Set(new ObjectProducerWaypoint(), "_tags", new TagCollection(new[] { "exit" })), "_relativePosition", new Vector3(1, 0));
            Engine.Set(Engine.Set(exit, "_waypoints", new List<ObjectProducerWaypoint> { point }), "_possibleWayTags", new TagCollection(new[] { "road" }));
            camp.AddComponent<ObjectProducerWaypointComponent, ObjectProducerWaypointComponentState>(Engine.Set(exit, "_basePointTagCollection", new TagCollection()));
            var making = ComponentState<ObjectProducerComponentState>(BaseProducerComponentStateType.OneTimeProducing, "On");
            // The camp makes one crate, in its Lying state, after 1 second.
            var made = Engine.Set(Engine.Set(new ProducedObjectDescription(), "_producedObject", crate), "_levelObjectStateName", "Lying");
            camp.AddComponent<ObjectProducerComponent, ObjectProducerComponentState>(Engine.Set(Engine.Set(making, "_objects", new List<ProducedObjectDescription> { made }), "_time", 1f));
            camp.AddComponent<UIElementsPositionsComponent, UIElementsPositionsComponentState>(Marks("On", At(sparkle, 0, 0)));
            Object.Instantiate(camp).transform.position = new Vector3(-2, 0);
            Ui<ProducedStars>(("_starPrefab", sparkle));
            // Both drawers use the same sparkle prefab, so one production should give two
            // instances.
            Ui<StarForSpawnedResources>(("_starPrefab", sparkle));
            Engine.Step();

            Level.Started = true;
            Assert.True(Engine.RunUntil(() => Taken(sparkle).Count == 2, 2));
            // The crate appears at the exit, so both sparkles stand at (-1,0) and are emitting.
            Assert.All(Taken(sparkle), s => Assert.Equal((new Vector3(-1, 0), true), (s.transform.position, s.GetComponent<ParticleSystem>().enableEmission)));
            // Emission stops within 0.6 seconds, and all sparkles are returned within a further
            // 10.
            Engine.RunSeconds(0.6f);
            Assert.All(Taken(sparkle), s => Assert.False(s.GetComponent<ParticleSystem>().enableEmission));
            Engine.RunSeconds(10);
            Assert.Empty(Taken(sparkle));
        }

        [Fact]
        public void ABaseWearsOneHatPerUnitOnIt()
        {
            var alarm = Resource("Alarm");
            Scene(Config());
            new GameObject("Road").AddComponent<Belmera.Game.Road.Road>();
            // The way's second element gets the extra "far" tag, which the scouts' Go state runs
            // to.
            Engine.Set(SimulationKit.Way(new[] { "road" }, new Vector2(0, 0), new Vector2(6, 0))[1], "_tags", new TagCollection(new[] { "road", "far" }));
            var station = Prefab("Station", new[] { "station" }, State("On"));
            // The base waypoint is at (0,0) with radius 0.5 and the tags "road" and "base". Both
            // scouts, at 0 and 0.2, stand within it.
            var spot = SimulationKit.Spots<UnitsBaseWaypointComponentState>("_waypoint", SimulationKit.Spot<UnitsBaseWaypoint>(0, 0, 0.5f, "road", "base"), "On");
            // _canBeBlocked is false for the base waypoint.
            station.AddComponent<UnitsBaseWaypointComponent, UnitsBaseWaypointComponentState>(Engine.Set(spot, "_canBeBlocked", false));
            station.AddComponent<UnitsBaseComponent, UnitsBaseComponentState>(ComponentState<UnitsBaseComponentState>(UnitsBaseStateType.Idle, "On"));
            Place(station);
            var hat = Pooled("Hat", typeof(Image));
            var hats = Pooled("Hats", typeof(BaseHats));
            Engine.Set(hats.GetComponent<BaseHats>(), "_hatPrefab", hat);
            var look = Picture();
            var sprite = Engine.Set(Engine.Set(new BuildingHatSprite(), "_unitsBaseComponent", station.GetComponent<UnitsBaseComponent>()), "_unitsBaseSprite", look);
            // The station is the only base mapped to the sprite look, and no base is listed in
            // _exceptionBases.
            Ui<BuildingsHatController>(("_unitBaseHatPrefab", hats), ("_unitBaseHat", new List<BuildingHatSprite> { sprite }), ("_exceptionBases", new List<Belmera.Utils.Cache.CachablePrefab>()));
            Engine.Step();
            var scout = SimulationKit.Runner("Scout", new[] { "unit" }, new[] { State("Rest", Transition(ResourceAtLeast(alarm, 1), "Go")), State("Go") },
                SimulationKit.Run(Belmera.Game.LevelObject.Components.Runner.RunnerStateType.Idle, "Rest"), SimulationKit.Run(Belmera.Game.LevelObject.Components.Runner.RunnerStateType.TaggedWaypoint, "Go", 6, "far"));

            Place(scout, Vector3.zero);
            Place(scout, new Vector3(0.2f, 0));
            Engine.Run(3);
            // The hat holder is expected at (0,0.4) above the station.
            Assert.Equal(new Vector3(0, 0.4f), Where(hats));
            // Two hats, one per scout, both showing the station's sprite.
            Assert.Equal(new[] { look, look }, Taken(hat).Select(h => h.GetComponent<Image>().sprite));
            // Alarm 1 sends both scouts to the far waypoint, so the hats are expected to be gone
            // after 3 seconds.
            Level.ModifyResourceCount(alarm, 1);
            Engine.Run(3);
            Assert.Empty(Taken(hat));
        }
    }
}
