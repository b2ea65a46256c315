/*
 * Drives the timeline panel: scrubbing with the slider, stepping, preview playback and returning
 * to the committed frame, then the event stripes and the two health bars. Scrubbing is checked
 * against the track: the player is moved to the position stored for the displayed frame. The
 * health bars follow the displayed frame rather than the live one.
 */
using System.Linq;
using Code.OfficeGame.BattleMode.Health.UI;
using Code.OfficeGame.BattleMode.Timeline;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TimelinePanelTests : GameTest
    {
        [Fact]
        public void Panel_ScrubsStepsPlaysAndReturnsToTheCommittedFrame()
        {
            // Choosing Move and pressing Select gives the panel a baked track to scrub. The three
            // frames let that happen before the slider is used.
            Do("click Move", "mouse 0 50", "press Gameplay/Select", "frames 3");

            Do("slide TimelineSlider 10");
            Assert.Equal(10, Timeline.DisplayFrame.CurrentValue);
            Assert.Equal(TimelineMode.Scrubbing, Timeline.Mode.CurrentValue);
            Assert.Equal("10 / 88", Text("FrameCounter"));
            // Scrubbing moves the player to the stored position for the displayed frame; the next
            // line checks that this is not the start position.
            Assert.Equal(Timeline.Track.GetFrame(10).Entities[Timeline.GetSlotIndex(Player.GetEntityId())].PhysicsAndVisuals.Position, Player.transform.position);
            Assert.NotEqual(Vector3.zero, Player.transform.position);

            // Two steps forward and one back take frame 10 to 11. The slider value follows the
            // stepped frame.
            Do("click StepForward", "click StepForward", "click StepBack");
            Assert.Equal(11, Timeline.DisplayFrame.CurrentValue);
            Assert.Equal(11f, Host.Find<Slider>("TimelineSlider").value);

            Do("click PlayPause", "frames 4");
            Assert.Equal(TimelineMode.PreviewPlaying, Timeline.Mode.CurrentValue);
            // Pausing the preview goes back to Scrubbing, not to Deciding.
            Do("click PlayPause");
            Assert.Equal(TimelineMode.Scrubbing, Timeline.Mode.CurrentValue);

            // Only ReturnToCommit brings back frame 0 and the Deciding mode, and it puts the
            // player back at the origin.
            Do("click ReturnToCommit");
            Assert.Equal(0, Timeline.DisplayFrame.CurrentValue);
            Assert.Equal(TimelineMode.Deciding, Timeline.Mode.CurrentValue);
            Assert.Equal(Vector3.zero, Player.transform.position);
        }

        [Fact]
        public void Panel_HasAStripePerCompletedActionHitAndDeath()
        {
            WaitFrames(150);
            Do("frames 10");

            // Staggered events are left out of the count, so they are the events that get no
            // stripe.
            int shown = Timeline.Track.AllEvents.Count(e => e.EventType != TimelineEventType.Staggered);
            Image[] stripes = Host.All<Image>().Where(i => i.name.StartsWith("MarkerStripe")).ToArray();
            Assert.Equal(shown, stripes.Length);
            TimelineEvent hit = Timeline.Track.AllEvents.First(e => e.EventType == TimelineEventType.HitLanded);
            // A stripe's left anchor is its event frame divided by the last frame. For example, a
            // hit on frame 30 of a 120-frame track sits at 0.25.
            Assert.Contains(stripes, s => s.color == new Color(1f, 0.3f, 0.1f, 0.9f)
                                          && Mathf.Approximately(((RectTransform)s.transform).anchorMin.x, hit.Frame / (float)Timeline.Track.LastFrame));
        }

        [Fact]
        public void HealthBars_FollowTheirFightersAndShowHealthAtTheDisplayedFrame()
        {
            WaitFrames(150);
            Do("frames 160");
            TimelineEvent hit = Timeline.Track.AllEvents.First(e => e.EventType == TimelineEventType.HitLanded);
            EntityHealthPanel[] bars = Host.All<EntityHealthPanel>().ToArray();
            Assert.Equal(2, bars.Length);
            Camera camera = Host.All<Camera>().Single();
            // The bar is found by exact equality with the screen point of the fighter's
            // HealthBarTarget, so the bar must sit exactly on that point.
            EntityHealthPanel playerBar = bars.Single(b =>
                b.transform.position == camera.WorldToScreenPoint(Player.GetComponentInChildren<HealthBarTarget>().transform.position));
            string Shown() => playerBar.GetComponentInChildren<TMPro.TMP_Text>().text;

            // Back on the committed frame the hit has landed; before it the bar shows full health and the predicted loss.
            Assert.Equal("80/100", Shown());
            Do($"slide TimelineSlider {hit.Frame - 1}");
            Assert.Equal("100/100", Shown());
            float Fill(string name) => playerBar.GetComponentsInChildren<Image>().Single(i => i.name == name).fillAmount;
            // 0.8 is 80/100, the health after the hit, while the silent bar stays at 1 for the
            // current 100.
            Assert.Equal(0.8f, Fill("HealthBar"));
            Assert.Equal(1f, Fill("SilentHealthBar"));
        }
    }
}
