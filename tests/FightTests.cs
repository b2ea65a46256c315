/*
 * Drives combat through the host's commands: a player attack on Frank, the player dying under
 * Frank's hits, and the free-cursor key. The hit is read from the timeline track right after
 * Confirm. The display is then stepped one frame at a time, so that positions, particles, draws
 * and the health text are sampled at set frames from the hit.
 */
using System.Linq;
using Code.OfficeGame.BattleMode.Timeline;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FightTests : GameTest
    {
        [Fact]
        public void Attack_HitsFrankForDamageTimesThePartModifierAndKnocksHimBack()
        {
            // The player first waits 80 frames, then plays 100 more frames before choosing the
            // attack.
            WaitFrames(80);
            Do("frames 100", "click PlayerAttackMMA", "frames 2", "press Gameplay/Select", "frames 5", "press Gameplay/Confirm");

            TimelineEvent hit = Timeline.Track.AllEvents.Single(e => e.EventType == TimelineEventType.HitLanded);
            Assert.Equal(Frank.GetEntityId(), hit.EntityId);
            // Value is the raw 20; the chest's modifier of 2 makes it 40, which takes 100 down to
            // 60.
            Assert.Equal(20, hit.Value);
            // One frame at a time, so Frank's position is taken at the hit frame, before the
            // knockback moves him.
            while (Timeline.DisplayFrame.CurrentValue < hit.Frame)
                Do("frames 1");
            Vector3 frankAtHit = Frank.transform.position;

            // On the hit frame the hit emits 15 particles and two hitbox cubes are drawn.
            Assert.Equal(15, Host.All<ParticleSystem>().Single().particleCount);
            Assert.Equal(2, Graphics.LastFrameDrawCalls.Count(d => d.Mesh.name == "Hitbox_UnitCube"));

            // Twelve frames past the hit give the health bar and the knockback time to play out.
            while (Timeline.DisplayFrame.CurrentValue < hit.Frame + 12)
                Do("frames 1");

            // 20 damage on the chest, whose modifier is 2, shown on Frank's health bar.
            Assert.Contains(Host.All<TMPro.TMP_Text>(), t => t.text == "60/100");
            // Pushed the configured distance of 1 along the attacker's facing (+z).
            Vector3 pushed = Frank.transform.position - frankAtHit;
            Assert.Equal(1f, pushed.z, 2);
            Assert.Equal(0f, pushed.x, 2);
            Assert.Contains(Timeline.Track.AllEvents, e => e.EventType == TimelineEventType.Staggered && e.EntityId == Frank.GetEntityId());
        }

        [Fact]
        public void Attack_AFighterDiesAtZeroAndTheBattleGoesOn()
        {
            // Five of Frank's hits of 20 take the waiting player down.
            for (int round = 0; round < 5; round++)
            {
                // Each round the player waits 150 frames while 200 frames play, so Frank lands
                // five hits.
                WaitFrames(150);
                Do("frames 200");
            }

            Assert.Contains(Timeline.Track.AllEvents, e => e.EventType == TimelineEventType.EntityDied && e.EntityId == Player.GetEntityId());
            Assert.Single(Host.All<TMPro.TMP_Text>(), t => t.text == "Dead");
            // A dead player gets no menu.
            Assert.Empty(MenuButtons());
            int committed = Timeline.CommittedFrame.CurrentValue;

            Do("frames 120");

            // The battle goes on after the death: the committed frame keeps moving, and the dead
            // player's slot is not ready at it.
            Assert.True(Timeline.CommittedFrame.CurrentValue > committed);
            Assert.DoesNotContain(Timeline.GetSlotIndex(Player.GetEntityId()), Timeline.Track.GetReadySlotsAt(Timeline.CommittedFrame.CurrentValue));
        }

        [Fact]
        public void FreeCursor_ConfinesTheCursorWhileHeld()
        {
            Do("press BattleMode/FreeCursor");
            // Holding FreeCursor confines the cursor, and releasing it locks it again.
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);

            Do("release BattleMode/FreeCursor");
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }
    }
}
