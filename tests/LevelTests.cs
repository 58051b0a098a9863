/*
 * Tests for the level itself: when the clock runs and stops, how win and lose conditions end the
 * level, and how mouse events reach the object under the pointer. They also cover how resource
 * counts and limits are clamped and reported, how sorters order sprites by height, and the sprite
 * effects and animator behaviours. Each test builds a level or bare objects through LevelKit and
 * advances time with Engine.Step, RunSeconds or Run.
 */
namespace RescueTeam.Tests
{
    using System.Collections.Generic;
    using Belmera.Common.AnimationBehaviours;
    using Belmera.Common.Effects;
    using Belmera.Common.Events;
    using Belmera.Game.Level;
    using Belmera.Game.Resources;
    using Belmera.Game.Sorting;
    using UnityEngine;
    using Xunit;
    using static LevelKit;
    using LevelObject = Belmera.Game.LevelObject.LevelObject;

    public class LevelTests : TestBase
    {
        /// <summary>
        /// The clock counts only after Started and not while paused. The level completes only once
        /// every win condition holds, and after the win a met lose condition neither stops it a
        /// second time nor adds a LevelFailed event.
        /// </summary>
        [Fact]
        public void ClockRunsFromTheStartStopsWhilePausedAndAtTheOneWin()
        {
            var money = Resource("Money");
            var fire = Resource("Fire");
            var config = Config();
            config.Win(ResourceAtLeast(money, 5));
            config.Win(ResourceAtLeast(money, 2));
            config.Lose(ResourceAtLeast(fire, 1));
            var level = Level(config);
            var events = Heard<LevelEvent>();

            Engine.RunSeconds(1);
            // Before Started is set, a second of engine time leaves the clock at 0.
            Assert.Equal(0, level.CurrentLevelTime);
            level.Started = true; // as LevelContextMenu does on the first click on an object with tasks
            Engine.RunSeconds(1);
            Assert.InRange(level.CurrentLevelTime, 0.9f, 1.1f);

            level.Paused = true;
            var pausedAt = level.CurrentLevelTime;
            Engine.RunSeconds(1);
            // Pausing sets the engine's time scale to 0 and unpausing brings it back to 1.
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(pausedAt, level.CurrentLevelTime);
            level.Paused = false;
            Engine.RunSeconds(1);
            Assert.Equal(1, Time.timeScale);

            level.ModifyResourceCount(money, 3);
            // A count of 3 meets the "at least 2" win but not the "at least 5" one, so the level
            // is not yet complete.
            Assert.DoesNotContain(events, e => e.EventSubtype == LevelEventType.LevelComplete);
            level.ModifyResourceCount(money, 3);
            var wonAt = level.CurrentLevelTime;
            level.ModifyResourceCount(fire, 1);
            Engine.RunSeconds(1);

            Assert.Equal(wonAt, level.CurrentLevelTime);
            // One second ran before the pause and one after it, while the paused second did not
            // count, so the clock reads about 2.
            Assert.InRange(wonAt, 1.9f, 2.1f);
            // The fire that meets the lose condition after the win adds no LevelFailed event, and
            // LevelComplete is the last event.
            Assert.Equal(new[] { LevelEventType.LevelStarted, LevelEventType.LevelPaused, LevelEventType.LevelUnpaused, LevelEventType.LevelComplete },
                events.ConvertAll(e => e.EventSubtype));
        }

        /// <summary>
        /// Once fire reaches the lose amount of 3, the level fails, LevelFailed is the last event,
        /// and later seconds no longer move the clock.
        /// </summary>
        [Fact]
        public void LevelFailsWhenALoseConditionCompletesAndTheClockStops()
        {
            var fire = Resource("Fire");
            var config = Config();
            config.Win(ResourceAtLeast(Resource("Money"), 5));
            config.Lose(ResourceAtLeast(fire, 3));
            var level = Level(config);
            var events = Heard<LevelEvent>();
            level.Started = true;
            Engine.RunSeconds(1);

            level.ModifyResourceCount(fire, 3);
            var failedAt = level.CurrentLevelTime;
            Engine.RunSeconds(1);

            Assert.Equal(failedAt, level.CurrentLevelTime);
            Assert.Equal(LevelEventType.LevelFailed, events[^1].EventSubtype);
        }

        /// <summary>
        /// Each hover and click is reported as a LevelMouseEvent whose target is the object under
        /// the pointer, or null over empty ground. Once IgnoreMouse is set, a click sends no down
        /// or up events.
        /// </summary>
        [Fact]
        public void MouseEventsGoToTheLevelObjectUnderThePointerUnlessIgnored()
        {
            var level = Level();
            var house = Place(Prefab("House", new[] { "house" }, State("Idle")), new Vector3(2, 0));
            var mouse = Heard<LevelMouseEvent>();

            PointAt(new Vector3(2, 0));
            Engine.Step();
            // The click lands 0.3 and 0.2 away from the house's position and still hits the house.
            Click(new Vector3(2.3f, 0.2f));
            // Clicking empty ground first reports the pointer leaving the house, then down and up
            // with a null target.
            Click(new Vector3(-3, 0));
            PointAt(new Vector3(2, 0));
            Engine.Step();
            level.IgnoreMouse = true;
            // With IgnoreMouse set, this click yields only the MouseOut for the house and no down
            // or up events.
            Click(new Vector3(2, 0));

            Assert.Equal(new (LevelMouseEventType, LevelObject)[]
            {
                (LevelMouseEventType.MouseOver, house), (LevelMouseEventType.MouseDown, house), (LevelMouseEventType.MouseUp, house),
                (LevelMouseEventType.MouseOut, house), (LevelMouseEventType.MouseDown, null), (LevelMouseEventType.MouseUp, null),
                (LevelMouseEventType.MouseOver, house), (LevelMouseEventType.MouseOut, house)
            }, mouse.ConvertAll(e => (e.EventSubtype, e.Target as LevelObject)));
        }

        /// <summary>
        /// Counts never drop below zero, and only a level config with ResourcesAreLimited clamps
        /// them to their limit. Each change to a count or limit sends a ResourceValueEvent carrying
        /// the count at that moment.
        /// </summary>
        [Fact]
        public void ResourcesStayAtOrAboveZeroAreClampedWhereLimitedAndEachChangeIsDispatched()
        {
            var wood = Resource("Wood");
            var unlimited = Level(Config(Stock(wood, 2, limit: 5)));
            var changes = new List<(ResourceValueEventType, float)>();
            EventManager.Instance.AddEventListener<ResourceValueEvent>(e => changes.Add((e.EventSubtype, e.Target.Count)));

            unlimited.ModifyResourceCount(wood, 10);
            unlimited.ModifyResourceCount(Value(wood, -3));
            unlimited.ModifyResourceCount(wood, -int.MaxValue);
            unlimited.ModifyResourceCount(wood, -1);
            // 2 + 10 = 12 because the default config ignores the limit of 5. Then 12 - 3 = 9, and
            // subtracting int.MaxValue stops at 0. The last -1 at 0 changes nothing and sends no
            // event.
            Assert.Equal(new[] { 12f, 9f, 0f }, changes.ConvertAll(c => c.Item2));

            Engine.Reset();
            changes.Clear();
            var limited = Level(Config<LimitedConfig>(Stock(wood, 2, limit: 5)));
            // The listener is added again after the engine reset so that it also records the
            // second level's events.
            EventManager.Instance.AddEventListener<ResourceValueEvent>(e => changes.Add((e.EventSubtype, e.Target.Count)));
            limited.ModifyResourceCount(wood, 10);
            limited.ModifyResourceLimit(wood, -2);
            limited.ModifyResourceLimit(wood, 4);
            limited.ModifyResourceCount(wood, 10);

            // +10 is clamped to the limit 5. Lowering the limit to 3 first reports the limit
            // change with the count still at 5, then the count clamped to 3. Raising the limit to
            // 7 reports the limit with count 3, and +10 then stops at 7.
            Assert.Equal(new[] { (ResourceValueEventType.ResourceValueChanged, 5f), (ResourceValueEventType.ResourceLimitChanged, 5f),
                (ResourceValueEventType.ResourceValueChanged, 3f), (ResourceValueEventType.ResourceLimitChanged, 3f),
                (ResourceValueEventType.ResourceValueChanged, 7f) }, changes);
        }

        /// <summary>
        /// Sprites marked SortablePart on the LevelObjects layer get sorting orders that rise as
        /// they sit lower on screen, and the orders are recomputed after one moves. A SimpleYSorter
        /// puts every renderer under its object on its own layer, with consecutive orders.
        /// </summary>
        [Fact]
        public void SortersDrawLowerSpritesInFrontOfHigherOnes()
        {
            Make<Sorter>();
            // Builds one sortable sprite on the LevelObjects layer at the given height.
            SpriteRenderer Part(float y)
            {
                var sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
                sprite.sortingLayerName = "LevelObjects";
                sprite.transform.position = new Vector3(0, y);
                sprite.gameObject.AddComponent<SortablePart>();
                return sprite;
            }
            var low = Part(-2);
            var high = Part(3);
            var middle = Part(0);
            var tree = new GameObject("Tree");
            tree.transform.position = new Vector3(0, 1.234f);
            var crown = new GameObject("Crown").AddComponent<SpriteRenderer>();
            crown.transform.SetParent(tree.transform);
            var trunk = new GameObject("Trunk").AddComponent<SpriteRenderer>();
            trunk.transform.SetParent(tree.transform);
            On<SimpleYSorter>(tree, ("_sortingLayer", "Trees"));
            // A fifth of a second of engine time gives the sorter time to run at least once.
            Engine.RunSeconds(0.2f);
            // The highest sprite, at y 3, gets order 0 and the lowest, at y -2, gets order 2.
            Assert.Equal(new[] { 0, 1, 2 }, new[] { high.sortingOrder, middle.sortingOrder, low.sortingOrder });

            middle.transform.position = new Vector3(0, 5);
            Engine.RunSeconds(0.2f);

            Assert.Equal(new[] { 0, 1, 2 }, new[] { middle.sortingOrder, high.sortingOrder, low.sortingOrder });
            // The tree's two children get consecutive orders in their child order, starting from
            // -123 for the tree at y 1.234.
            Assert.Equal(new[] { ("Trees", -123), ("Trees", -122) }, new[] { (crown.sortingLayerName, crown.sortingOrder), (trunk.sortingLayerName, trunk.sortingOrder) });
        }

        /// <summary>
        /// Changing the sprite starts a cross-fade: the old sprite is shown on a child renderer
        /// while the two alphas always add up to 1. The highlight value rises while the effect runs
        /// and settles back near 1 after the effect is cancelled.
        /// </summary>
        [Fact]
        public void SpriteEffectsFadeToANewSpriteAndRaiseThenLowerTheHighlight()
        {
            var renderer = new GameObject("House").AddComponent<SpriteRenderer>();
            renderer.sprite = Picture();
            var old = renderer.sprite;
            renderer.gameObject.AddComponent<SpriteFadeEffect>();
            var highlight = renderer.gameObject.AddComponent<SpriteHighlightEffect>();
            // The fade effect's extra renderer is the second renderer found under the object,
            // counting inactive ones.
            var fade = renderer.GetComponentsInChildren<SpriteRenderer>(true)[1];
            Engine.Step();

            renderer.sprite = Picture();
            highlight.StartEffect();
            Engine.RunSeconds(0.5f);
            Assert.Equal((true, old), (fade.gameObject.activeSelf, fade.sprite));
            Assert.InRange(renderer.color.a, 0.3f, 0.7f);
            Assert.Equal(1, renderer.color.a + fade.color.a, 3);
            // Half a second into the highlight effect, the material's _Highlight value is expected
            // to be 1.26.
            Assert.Equal(1.26f, renderer.material.GetFloat("_Highlight"), 3);

            highlight.CancelEffect();
            Engine.RunSeconds(1);
            // After the fade the helper renderer is turned off again and the main sprite is fully
            // opaque.
            Assert.Equal((false, 1f), (fade.gameObject.activeSelf, renderer.color.a));
            Assert.InRange(renderer.material.GetFloat("_Highlight"), 0.98f, 1f);
        }

        /// <summary>
        /// Over 60 alternating plays, entering Idle sets Variant to a random value from 0 to 2 and
        /// every value turns up. A Build state with the process behaviour holds its playback at the
        /// value of the Progress parameter.
        /// </summary>
        [Fact]
        public void AnimatorBehavioursPickARandomVariantAndHoldTheStateAtTheProgressParameter()
        {
            var random = Asset<RandomTransitionBehaviour>();
            // Engine.Set returns the object it changed, so the two settings can be chained on the
            // same asset.
            Engine.Set(Engine.Set(random, "_animatorRandomParameter", "Variant"), "_randomTransitionsCount", 3);
            var process = Engine.Set(Asset<AnimationForProcess>(), "_animatorProgressParameter", "Progress");
            var animator = Make<Animator>();
            animator.AddState("Idle", 1, true, random);
            animator.AddState("Build", 10, false, process);
            var variants = new HashSet<int>();
            for (var i = 0; i < 60; i++)
            {
                animator.Play(i % 2 == 0 ? "Idle" : "Build");
                variants.Add(animator.GetInteger("Variant"));
            }

            animator.SetFloat("Progress", 0.5f);
            Engine.Run(3);

            Assert.Equal(new HashSet<int> { 0, 1, 2 }, variants);
            // After three frames Build still sits at normalized time 0.5, the value of Progress,
            // rather than playing on.
            Assert.Equal(0.5f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        }

        /// <summary>
        /// A config that turns on resource limits, so the limit of 5 given to the stock clamps the
        /// count.
        /// </summary>
        class LimitedConfig : RescueTeam.Level.RescueTeamLevelConfig
        {
            public override bool ResourcesAreLimited => true;
        }
    }
}
