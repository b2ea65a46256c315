/*
 * Checks the game right after boot and after a played exchange. The boot test covers scene
 * loading, where the player is placed, Frank's first decision on the timeline track and the action
 * menu. The battle test checks that Frank's attack lands on the player.
 */
using System.Linq;
using Code.Game.OfficeGame.Location;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Timeline;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void Boot_LoadsTheOfficePlacesThePlayerAndOpensTheMenuAfterFrankDecided()
        {
            Do("frames 1");

            Scene office = SceneManager.GetSceneByName("TestOffice");
            Assert.True(office.isLoaded);
            // TestOffice is loaded next to Boot, while Boot stays the active scene.
            Assert.Equal(SceneManager.GetSceneByName("Boot").name, SceneManager.GetActiveScene().name);
            Assert.NotNull(office.GetRootGameObjects().Single().GetComponent<LocationSegment>());
            Assert.Equal(Vector3.zero, Player.KinematicCharacterMotor.TransientPosition);

            BattleFrameSnapshot start = Timeline.Track.GetFrame(0);
            int frank = Timeline.GetSlotIndex(Frank.GetEntityId());
            // Frank's slot index is looked up by entity id, so the test does not depend on slot
            // order.
            Assert.Equal(BattleActionType.Move, start.Entities[frank].ActionSlot.ActionType);
            Vector3 end = Timeline.Track.GetFrame(Timeline.Track.LastFrame).Entities[frank].PhysicsAndVisuals.Position;
            // The last baked frame puts Frank between 0.3 and 0.8 from the origin, which shows his
            // walk has already been baked before the menu opens.
            Assert.InRange(FlatDistance(end, Vector3.zero), 0.3f, 0.8f);

            // The menu lists exactly these three actions, in this order.
            Assert.Equal(new[] { "Move", "Wait", "PlayerAttackMMA" }, MenuButtons());
            Assert.Equal(TimelineMode.Deciding, Timeline.Mode.CurrentValue);
        }

        [Fact]
        public void Battle_FrankWalksToThePlayerAndAttacks()
        {
            // The extra 160 frames after the 150 give the attack time to land. The hit has to
            // appear in the player's health, as a HitLanded event with the player's id, and in the
            // PrevAction text.
            WaitFrames(150);
            Do("frames 160");

            Assert.True(Player.EntityHealth.HealthData.CurrentValue.CurrentHealth < 100);
            Assert.Contains(Timeline.Track.AllEvents, e => e.EventType == TimelineEventType.HitLanded
                                                            && e.EntityId == Player.GetEntityId());
            Assert.Contains("Stugger", Text("PrevAction"));
        }
    }
}
