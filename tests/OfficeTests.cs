/*
 * Drives the running game with scripted clicks, mouse moves, input presses and frame steps, then
 * checks the office scene through Host queries and the Host.Log lines. It covers three things: the
 * pooled interaction text, what the map import leaves in the scene, and the log lines written when
 * walking into and out of a location trigger. Each test issues its input first and only then reads
 * state, so the frame counts in each Do call set how far things have progressed.
 */
using System.Linq;
using Code.Game.OfficeGame.Location;
using Code.Game.OfficeGame.Text;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class OfficeTests : GameTest
    {
        [Fact]
        public void Interact_ShowsTheTextLetterByLetterFacingTheCameraThenReturnsItToThePool()
        {
            // Aiming through the Move decider turns the camera onto the test object at (-3, 0, 4).
            Do("click Move", "mouse -140 138", "press Gameplay/Interact", "frames 20");

            // Single with the activeInHierarchy filter fails if no view or more than one view is
            // active, so this also checks that exactly one text is on screen.
            AnimatedTextView view = Host.All<AnimatedTextView>().Single(v => v.gameObject.activeInHierarchy);
            TMP_TextInfo letters = view.GetComponent<TMP_Text>().textInfo;
            Assert.Equal("Interaction", view.GetComponent<TMP_Text>().text);
            // Index 10 is the last letter of the 11-letter "Interaction". After 20 frames the
            // first letter is more opaque than the last, so the reveal is still under way.
            Assert.True(letters.characterInfo[0].color.a > letters.characterInfo[10].color.a);
            Vector3 fromCamera = view.transform.position - Host.All<Camera>().Single().transform.position;
            // Only yaw is compared, within 1 degree. The camera-to-text vector is flattened onto
            // the XZ plane, so the text turns about Y to face along it and ignores any height
            // difference.
            Assert.Equal(Quaternion.LookRotation(new Vector3(fromCamera.x, 0f, fromCamera.z)).eulerAngles.y, view.transform.eulerAngles.y, 1);

            // A second press has to reuse the pooled view. Assert.Single counts inactive views as
            // well, so creating a new instance would fail here, and 60 frames is long enough for
            // every letter to reach full alpha.
            Do("press Gameplay/Interact", "frames 60");
            Assert.Single(Host.All<AnimatedTextView>());
            Assert.All(letters.characterInfo, c => Assert.Equal(1f, c.color.a, 2));

            // After 300 more frames the view is deactivated rather than destroyed. The log holds
            // one "Interaction" line per press.
            Do("frames 300");
            Assert.False(view.gameObject.activeSelf);
            Assert.Equal(new[] { "Interaction", "Interaction" }, Host.Log.Where(l => l == "Interaction"));
        }

        [Fact]
        public void MapImport_LinksTheTriggerToItsSegmentAndSetsTheLayers()
        {
            // One frame lets the scene finish loading before its objects are queried.
            Do("frames 1");
            LocationSegment segment = Host.All<LocationSegment>().Single();
            LocationSegmentTrigger trigger = segment.triggers.Single();

            Assert.Same(segment, trigger.segment);
            Assert.Equal("LocationTrigger", LayerMask.LayerToName(trigger.gameObject.layer));
            Assert.Equal("Environment", LayerMask.LayerToName(Host.All<InvisibleWall>().Single().gameObject.layer));
            // This is the same point the interaction test aims at, so both tests depend on this
            // placement.
            Assert.Equal(new Vector3(-3f, 0f, 4f), Host.All<Code.Game.OfficeGame.Entities.TestInteractableEntity>().Single().transform.position);
        }

        [Fact]
        public void Location_WalkingIntoTheTriggerEntersTheSegmentAndWalkingOutLeavesIt()
        {
            // The trigger spans x 4..8; the camera turned right and down aims at (5, 0, 0).
            Do("click Move", "mouse 320 47", "press Gameplay/Select", "press Gameplay/Confirm", "frames 150");
            // Only the latest Entered or Exited line is checked, so earlier transitions in the log
            // do not affect the result.
            Assert.Equal("Entered TestOffice", Host.Log.Last(l => l.StartsWith("Entered") || l.StartsWith("Exited")));

            // The mouse move reverses the first one, so the camera aims back out of the trigger
            // before the walk.
            Do("click Move", "mouse -320 -47", "press Gameplay/Select", "press Gameplay/Confirm", "frames 150");
            Assert.Equal("Exited TestOffice", Host.Log.Last(l => l.StartsWith("Entered") || l.StartsWith("Exited")));
        }
    }
}
