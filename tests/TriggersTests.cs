/*
 * Checks how trigger handlers react to level-played events sent through EventManager. Each test
 * builds trigger assets by writing their private fields, starts a handler, dispatches events, and
 * then checks the handler's count and completion along with the update and complete events
 * recorded by the listener.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Utils;
using RescueTeam.Level;
using UnityEngine;
using Xunit;

namespace RescueTeam.Tests
{
    public class TriggersTests : TestBase
    {
        private readonly List<TriggerHandlerEventType> _heard = new List<TriggerHandlerEventType>();

        public TriggersTests()
        {
            // Records every handler event subtype in arrival order, so tests can compare the exact
            // sequence.
            EventManager.Instance.AddEventListener<TriggerHandlerEvent>(e => _heard.Add(e.EventSubtype));
        }

        private static RescueTeamLevelTrigger PlayedTrigger(int levelNumber, int neededCount, float atLeastStars = 0)
        {
            // An event counts only if its star count is at least atLeastStars, so the default of 0
            // accepts any stars.
            var stars = Engine.Set(Engine.Set(new ValueComparer(), "_value", atLeastStars), "_comparison", ValueComparer.ComparisonType.GreaterOrEqual);
            var trigger = Asset<RescueTeamLevelTrigger>();
            Engine.Set(trigger, "_eventType", RescueTeamLevelEventType.Played);
            Engine.Set(trigger, "_neededCount", neededCount);
            Engine.Set(trigger, "_levelNumber", levelNumber);
            return Engine.Set(trigger, "_starCount", stars);
        }

        private static void Played(int levelNumber, int stars) =>
            EventManager.Instance.DispatchEvent(new RescueTeamLevelEvent(RescueTeamLevelEventType.Played, stars, levelNumber));

        [Fact]
        public void HandlerCountsMatchingEventsUpToItsNeededCount()
        {
            var handler = PlayedTrigger(3, 2, atLeastStars: 2).GetHandler();
            handler.Start();

            // Level 2 is the wrong level and 1 star fails the two-star bar, so only the 2-star and
            // first 3-star plays count: 1 sends Update and 2 sends Complete, and the last play
            // adds nothing.
            Played(2, 3);
            Played(3, 1);
            Played(3, 2);
            Played(3, 3);
            Played(3, 3);

            Assert.Equal(new[] { TriggerHandlerEventType.TriggerHandlerUpdate, TriggerHandlerEventType.TriggerHandlerComplete }, _heard);
            Assert.True(handler.IsComplete);
            Assert.Equal(2, handler.CurrentCount);

            // Restarting the handler clears both its count and its completion.
            handler.Stop();
            handler.Start();
            Assert.False(handler.IsComplete);
            Assert.Equal(0, handler.CurrentCount);
        }

        [Fact]
        public void MultiTriggerCompletesWhenAllItsChildrenHave()
        {
            var multi = Asset<MultiTrigger>();
            Engine.Set(multi, "_eventType", TriggerHandlerEventType.TriggerHandlerComplete);
            Engine.Set(multi, "_neededCount", 2);
            Engine.Set(multi, "_triggers", new List<BaseTrigger> { PlayedTrigger(1, 1), PlayedTrigger(2, 1) });
            var handler = multi.GetHandler();
            handler.Start();

            // Replaying level 1 finishes the first child only once.
            Played(1, 3);
            Played(1, 3);
            Assert.False(handler.IsComplete);

            // Both children are now done, so one round counts; after that the children must
            // complete again, so the level-2 replay alone cannot finish the second round.
            Played(2, 1);
            Assert.Equal(1, handler.CurrentCount);
            Played(2, 1);
            Assert.False(handler.IsComplete);

            Played(1, 3);
            Assert.True(handler.IsComplete);
        }

        [Fact]
        public void MultiTriggerRoundNeedsItsEventChildAgainWhenAResourceChildStillHolds()
        {
            var water = LevelKit.Resource("Water");
            LevelKit.Level().ModifyResourceCount(water, 1);
            var multi = Asset<MultiTrigger>();
            Engine.Set(multi, "_eventType", TriggerHandlerEventType.TriggerHandlerComplete);
            Engine.Set(multi, "_neededCount", 2);
            Engine.Set(multi, "_triggers", new List<BaseTrigger> { LevelKit.ResourceAtLeast(water, 1), PlayedTrigger(2, 1) });
            var handler = multi.GetHandler();
            handler.Start();

            // The water child holds from the start, so each round waits only on a level-2 play.
            Played(2, 1);
            Assert.Equal((1, false), (handler.CurrentCount, handler.IsComplete));
            Played(2, 1);
            Assert.True(handler.IsComplete);
        }
    }
}
