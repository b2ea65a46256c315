/*
 * Plays the player's decisions through the host's input commands and checks the timeline, scene
 * objects and animator that result. Move is followed from preview to confirm, and also through the
 * rotation toggle, cancel, a Select over a UI button and a target off the walkable area; attack
 * facing and Wait's frame count come after. Most tests send input with Do and then read the
 * Timeline's current values, named texts or MenuButtons. The off-area Move test instead mounts the
 * action directly with a decider result.
 */
using System.Linq;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Timeline;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DecisionTests : GameTest
    {
        /// <summary>
        /// The player's index among the timeline's slots, used to read the player's entry in a
        /// track frame's Entities.
        /// </summary>
        private int PlayerSlot => Timeline.GetSlotIndex(Player.GetEntityId());

        [Fact]
        public void Move_PreviewsWithGhostsThenWalksToTheSelectedPoint()
        {
            // The camera looks at the player; turning it up by 5 degrees aims 1.53 ahead on the ground.
            Do("click Move", "mouse 0 50", "press Gameplay/Select", "frames 40");

            // Select only starts a preview: the first ghost stage is shown and the committed frame
            // stays 0 until Confirm.
            Assert.Equal(TimelineMode.PreviewPlaying, Timeline.Mode.CurrentValue);
            Assert.Contains(Host.All<Transform>(), t => t.name == "Player_GhostStage_1" && t.gameObject.activeSelf);
            Assert.Equal(0, Timeline.CommittedFrame.CurrentValue);

            Do("press Gameplay/Confirm", "frames 40");

            // The walk keeps x at 0 and ends between 1.3 and the 1.53 aim along +z.
            Assert.Equal(0f, Player.transform.position.x, 2);
            Assert.InRange(Player.transform.position.z, 1.3f, 1.53f);
            Assert.Equal("Move", Text("PrevAction"));
            // The menu is back with all three actions once the move has played.
            Assert.Equal(new[] { "Move", "Wait", "PlayerAttackMMA" }, MenuButtons());
            // The last step straight ahead drove the forward blend, not the sideways one.
            Assert.Equal(3f, Player.animator.GetFloat(Animator.StringToHash("VelocityForward")), 2);
            Assert.Equal(0f, Player.animator.GetFloat(Animator.StringToHash("VelocityRight")), 2);
        }

        [Fact]
        public void Move_TheFacingSetWithTheRotationToggleStaysWhenTheAimReturnsToTheSelectedPoint()
        {
            // Aiming back at the point itself gives no direction, which must not reset the facing.
            Do("click Move", "mouse 0 50", "press Gameplay/ToggleRotationChange", "mouse 60 0", "mouse -60 0",
                "release Gameplay/ToggleRotationChange", "press Gameplay/Select", "press Gameplay/Confirm", "frames 60");

            // The yaw stays near 90 degrees, the facing set while the aim was 60 to the right, and
            // is not reset when the aim returns to the point.
            Assert.InRange(Player.transform.eulerAngles.y, 80f, 100f);
        }

        [Fact]
        public void Attack_TheFacingFollowsTheAimAndASelectedOneIsNotCarriedIntoTheNextDecision()
        {
            // The preview turns the player to the right, toward the aim.
            Do("click PlayerAttackMMA", "frames 2", "mouse 200 0", "press Gameplay/Select", "frames 5");
            // A yaw between 45 and 135 degrees means the player turned right toward the aim.
            Assert.InRange(Player.transform.eulerAngles.y, 45f, 135f);

            Do("press Gameplay/Cancel", "frames 5", "click PlayerAttackMMA", "frames 2", "press Gameplay/Confirm", "frames 10");

            // The new attack is confirmed without a Select, and it faces yaw 0, not the facing
            // chosen in the cancelled decision.
            Assert.Equal(0f, Player.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void Move_CancelGoesBackToTheMenuWithNoAction()
        {
            Do("click Move", "mouse 0 50", "press Gameplay/Select", "frames 5", "press Gameplay/Cancel", "frames 2");

            // After Cancel the full menu is back, no decision marker remains, the player's action
            // at frame 0 is None and the display is at frame 0.
            Assert.Equal(new[] { "Move", "Wait", "PlayerAttackMMA" }, MenuButtons());
            Assert.Empty(Host.All<PlayerDecisionMarker>());
            Assert.Equal(BattleActionType.None, Timeline.Track.GetFrame(0).Entities[PlayerSlot].ActionSlot.ActionType);
            Assert.Equal(0, Timeline.DisplayFrame.CurrentValue);
        }

        [Fact]
        public void Move_SelectOverTheUiIsIgnored()
        {
            // The click on a timeline button also presses the mouse's Select, which the decider must not take.
            Do("click Move", "mouse 0 50", "click StepForward", "frames 2");

            // One active marker means the decider is still waiting for its point, so the click on
            // the button did not select.
            Assert.Single(Host.All<PlayerDecisionMarker>(), m => m.gameObject.activeSelf);
            Assert.NotEqual(TimelineMode.PreviewPlaying, Timeline.Mode.CurrentValue);
        }

        [Fact]
        public void Move_ToAPointOffTheWalkableAreaFinishesAtOnce()
        {
            // Single fails the test unless exactly one Move action is registered.
            BattleAction move = Container.All<BattleAction>().Single(a => a.ActionType == BattleActionType.Move);

            // The action is mounted directly, with no input, aiming at x 60, a point off the
            // walkable area.
            BattleActionData data = move.MountAndGetFrames(Player, new PositionBattleActionDeciderResult
            {
                Position = new Vector3(60f, 0f, 0f),
                Rotation = Quaternion.identity
            });

            // Such a move ends at once, with no frames to play.
            Assert.True(data.Finished);
            Assert.Equal(0, data.TotalFrames);
        }

        [Fact]
        public void Wait_TheCountPanelSetsHowManyFramesThePlayerWaits()
        {
            Do("click Wait", "frames 20");
            var slider = Host.Find<UnityEngine.UI.Slider>("CountSlider");
            // The count slider runs from 1 to 150 frames.
            Assert.Equal((1f, 150f), (slider.minValue, slider.maxValue));

            Do("slide CountSlider 40", "press Gameplay/Confirm", "frames 60");

            // Confirming a wait of 40 commits 40 frames, and the player does not move.
            Assert.Equal(40, Timeline.CommittedFrame.CurrentValue);
            Assert.Equal("40 / 88", Text("FrameCounter"));
            Assert.Equal(Vector3.zero, Player.transform.position);
            Assert.Equal("Wait", Text("PrevAction"));
        }
    }
}
