/*
 * Tests single battle rules on the game's own classes: timeline track bookkeeping, damage by body
 * part, hit box part lookup, baking without an animator, animator and movement snapshots, and
 * Frank's AI choices. The timeline tests build synthetic frames with the Frame helper and use no
 * scene. The other tests use the Player and Frank fighters and the BattleAction instances from
 * Container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.AI;
using Code.OfficeGame.BattleMode.Health;
using Code.OfficeGame.BattleMode.HitBoxes;
using Code.OfficeGame.BattleMode.Timeline;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the battle rests on, through the game's own fighters and classes.
    /// </summary>
    public class RuleTests : GameTest
    {
        /// <summary>
        /// Builds one snapshot with a single ActionCompleted event for slot 0 at the given frame,
        /// plus one entity per tuple with max health 100. A None action goes through
        /// CreateNone(frame); any other action only sets ActionType. Bit i of readyMask flags slot
        /// i, so 0b010 flags slot 1 alone.
        /// </summary>
        private static BattleFrameSnapshot Frame(int frame, ulong readyMask, params (BattleActionType action, int health)[] slots) => new()
        {
            Frame = frame,
            ReadySlotsMask = readyMask,
            Events = new[] { new TimelineEvent(Frame: frame, EntitySlotIndex: 0, EntityId: default, EventType: TimelineEventType.ActionCompleted, InterruptionStage: 1) },
            Entities = slots.Select(s => new EntityFrameSnapshot
            {
                PhysicsAndVisuals = new EntitySnapshot { CurrentHealth = new HealthData { MaxHealth = 100, CurrentHealth = s.health } },
                ActionSlot = s.action == BattleActionType.None
                    ? EntityActionSlotSnapshot.CreateNone(frame)
                    : new EntityActionSlotSnapshot { ActionType = s.action }
            }).ToArray()
        };

        [Fact]
        public void Track_ReadySlotsSkipDeadFightersAndCountIdleOnes()
        {
            var track = new BattleTimelineTrack();
            // The expected result shows that an idle, living slot counts as ready even when its
            // bit in the mask is clear.
            track.Initialize(Frame(0, 0b010, (BattleActionType.None, 100), (BattleActionType.Wait, 0), (BattleActionType.Move, 50)));

            // Slot 0 is idle, slot 1 is flagged but dead, slot 2 is busy and not flagged.
            Assert.Equal(new List<int> { 0 }, track.GetReadySlotsAt(0));
        }

        [Fact]
        public void Track_TruncateAfterDropsLaterFramesAndTheirEvents()
        {
            var track = new BattleTimelineTrack();
            track.Initialize(Frame(0, 0, (BattleActionType.Wait, 100)));
            // Appends frames 1 to 5 after frame 0. Each frame carries one event, so there are six
            // events before truncation.
            for (int f = 1; f <= 5; f++) track.AppendFrame(Frame(f, 0, (BattleActionType.Wait, 100)));

            // TruncateAfter is inclusive: frames 0, 1 and 2 and their events stay.
            track.TruncateAfter(2);

            Assert.Equal(2, track.LastFrame);
            Assert.Equal(new[] { 0, 1, 2 }, track.AllEvents.Select(e => e.Frame));
        }

        [Fact]
        public void Track_NextPlayerPauseIsTheFirstLaterFrameWithTheGoodTeamReady()
        {
            // Slot 0 is the player (Good), slot 1 is Frank.
            EntityProperties[] fighters = { Player, Frank };
            var track = new BattleTimelineTrack();
            // Starting at 0, frame 1 is passed over because only slot 1 (Frank) is flagged there.
            // Frame 2, where slot 0 is flagged and idle, is the answer. Starting at 2, the answer
            // is 3, which is the track's last frame.
            track.Initialize(Frame(0, 0b01, (BattleActionType.None, 100), (BattleActionType.None, 100)));
            track.AppendFrame(Frame(1, 0b10, (BattleActionType.Wait, 100), (BattleActionType.None, 100)));
            track.AppendFrame(Frame(2, 0b01, (BattleActionType.None, 100), (BattleActionType.Move, 100)));
            track.AppendFrame(Frame(3, 0b10, (BattleActionType.Wait, 100), (BattleActionType.None, 100)));

            // The start frame itself is never returned, because the search looks only at later
            // frames.
            Assert.Equal(2, track.FindNextPlayerPauseFrame(0, fighters));
            Assert.Equal(3, track.FindNextPlayerPauseFrame(2, fighters));
        }

        [Fact]
        public void Health_DamageIsMultipliedByThePartModifierAndNegativeDamageHeals()
        {
            EntityHealth health = Frank.EntityHealth;

            health.GetDamage(10, HitBoxPartType.Head);
            Assert.Equal(80, health.HealthData.CurrentValue.CurrentHealth);
            // The right-hand hit moves health from 80 to 70, a loss of exactly the raw 10.
            health.GetDamage(10, HitBoxPartType.RHand);
            Assert.Equal(70, health.HealthData.CurrentValue.CurrentHealth);
            // Starting from 70, the heal of -25 on the head lands on exactly 95, so the heal comes
            // through at its raw 25.
            health.GetDamage(-25, HitBoxPartType.Head);
            Assert.Equal(95, health.HealthData.CurrentValue.CurrentHealth);
            // 200 on the chest is far more than the remaining 95, so death is expected whatever
            // the chest factor is.
            health.GetDamage(200, HitBoxPartType.Chest);
            Assert.True(health.IsDead);
        }

        [Fact]
        public void HitBoxes_AHitBoxOutsideTheDefendersPartsCountsAsTheChest()
        {
            Do("frames 1");
            // A box on the HitBox layer under Frank that is none of his parts, put at the player's hand.
            var stray = new GameObject("Stray") { layer = LayerMask.NameToLayer("HitBox") };
            // Passing false keeps the local transform, so the box starts at Frank's origin until
            // the next line moves it.
            stray.transform.SetParent(Frank.transform, false);
            stray.transform.position = Player.GetComponentsInChildren<Transform>().Single(t => t.name == "RHand").position;
            stray.AddComponent<BoxCollider>();
            // Pushes the new transform into physics at once. Without it, the overlap check in this
            // same frame could still see the box at its old position.
            Physics.SyncTransforms();

            var hits = new List<(Collider defender, HitBoxPartType part)>();
            // The callback only collects each defender collider with the part it was resolved to;
            // the first argument is null.
            Player.EntityHitBoxes.CheckHitsForCurrentFrame(null, (_, defender, part) => hits.Add((defender, part)), HitBoxPartType.RHand);

            // The hit list can also contain Frank's real parts, so the stray box is picked out by
            // its name.
            Assert.Equal(HitBoxPartType.Chest, hits.Single(h => h.defender.name == "Stray").part);
        }

        [Fact]
        public void Simulator_BakesAFighterThatHasNoAnimator()
        {
            Do("frames 1");
            // ToDictionary throws on duplicate keys, so each action type can map to only one
            // BattleAction.
            Dictionary<BattleActionType, BattleAction> actions = Container.All<BattleAction>().ToDictionary(a => a.ActionType);
            var simulator = new BattleSimulator(actions, null);
            Frank.animator = null;
            simulator.BindEntities(new[] { Player, Frank });
            var track = new BattleTimelineTrack();
            var idle = new[] { EntityActionSlotSnapshot.CreateNone(0), EntityActionSlotSnapshot.CreateNone(0) };
            // Frame 0 holds both fighters idle, with no events and no hit box visuals. It is the
            // base the bake extends.
            track.Initialize(simulator.CaptureCurrentFrame(0, 0, idle, 0, Array.Empty<TimelineEvent>(), Array.Empty<FrameHitboxVisual>()));

            var wait = new CountBattleActionDeciderResult { ActionType = BattleActionType.Wait, Count = 5 };
            // Bakes from frame 0 with only the player's slot set to Wait. MountAndGetFrames
            // supplies the per-frame action data for the five-count wait.
            simulator.BakeFrom(track, 0, false, 0, new EntityActionSlotSnapshot
            {
                ActionType = BattleActionType.Wait,
                DecisionResult = wait,
                ActionData = actions[BattleActionType.Wait].MountAndGetFrames(Player, wait)
            });

            // A Count of 5 extends the track from frame 0 to frame 5, even though Frank has no
            // animator.
            Assert.Equal(5, track.LastFrame);
        }

        [Fact]
        public void AnimatorSnapshot_ALaterLayerMidTransitionLeavesTheEarlierLayerAtItsCapturedTime()
        {
            // Sets the private m_LayerCount field by reflection, giving a bare Animator two layers
            // without a controller.
            static Animator TwoLayers()
            {
                var animator = new GameObject("Animated").AddComponent<Animator>();
                typeof(Animator).GetField("m_LayerCount", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(animator, 2);
                return animator;
            }

            Animator source = TwoLayers();
            source.Play(Animator.StringToHash("Idle"), 0, 0.3f);
            source.Play(Animator.StringToHash("Aim"), 1, 0f);
            source.CrossFadeInFixedTime(Animator.StringToHash("Shoot"), 0.5f, 1);
            // The 0.2 second update moves layer 0 from 0.3 to the expected 0.5. On layer 1 it
            // covers 0.2 of the 0.5 second cross-fade, which is the expected transition time of
            // 0.4.
            source.Update(0.2f);

            Animator target = TwoLayers();
            // The snapshot is taken from one animator and restored into a separate one, so every
            // expected value must come from the snapshot.
            AnimatorSnapshot.GetSnapshot(source).RestoreTo(target);

            Assert.Equal(0.5f, target.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
            Assert.Equal(0.4f, target.GetAnimatorTransitionInfo(1).normalizedTime, 3);
            Assert.Equal(Animator.StringToHash("Shoot"), target.GetNextAnimatorStateInfo(1).fullPathHash);
        }

        [Fact]
        public void Move_ARestoredWalkDoesNotShareItsCornersWithTheSnapshot()
        {
            var walk = new MovementBattleActionData { Corners = new[] { Vector3.zero, Vector3.forward } };
            var snapshot = (MovementBattleActionData)walk.GetSnapshot();
            var restored = new MovementBattleActionData();
            restored.RestoreSnapshot(snapshot);

            // Both the restored copy and the original are changed afterwards. The snapshot stays
            // unchanged only if neither of them shares its Corners array.
            restored.Corners[1] = Vector3.right;
            walk.Corners[0] = Vector3.up;

            Assert.Equal(new[] { Vector3.zero, Vector3.forward }, snapshot.Corners);
        }

        [Fact]
        public void Frank_WalksToHalfAUnitFromThePlayerWhenFarAndAttacksWhenClose()
        {
            var resolver = Container.Resolve<IBattleAiResolver>();
            IReadOnlyDictionary<BattleActionType, BattleAction> actions = Container.All<BattleAction>().ToDictionary(a => a.ActionType);

            // From the start positions the resolver picks a position decision whose target is
            // exactly 0.5 from the player.
            Assert.True(resolver.TryResolveNextAction(Frank, actions, out BattleActionDecisionResult far, out _));
            var walk = Assert.IsType<PositionBattleActionDeciderResult>(far);
            Assert.Equal(0.5f, Vector3.Distance(walk.Position, Player.transform.position), 3);

            // Moves Frank 0.8 from the origin, where the boot test expects the player to stand.
            // This distance leads the resolver to an attack instead of a walk.
            Frank.KinematicCharacterMotor.SetPosition(new Vector3(0f, 0f, 0.8f));
            Assert.True(resolver.TryResolveNextAction(Frank, actions, out BattleActionDecisionResult close, out BattleActionData attack));
            Assert.Equal(BattleActionType.PlayerAttackMMA, close.ActionType);
            Assert.Equal(40, attack.TotalFrames);
        }
    }
}
