/*
 * Runs during map import to link each segment trigger brush to the LocationSegment component found
 * under the imported root.
 */
using UnityEngine;

namespace Code.Game.OfficeGame.Location
{
    using TinyGoose.Tremble;

    public class LocationSegmentPreProcessor : MapProcessorBase
    {
        private LocationSegment _locationSegment;

        public override void ProcessWorldSpawnProperties(MapBsp mapBsp, BspEntity entity, GameObject rootGameObject)
        {
            // The segment is cached here for the brush callbacks, which use it, so it has to be
            // found before they run.
            _locationSegment = rootGameObject.GetComponentInChildren<LocationSegment>();
        }

        public override void ProcessBrushEntity(MapBsp mapBsp, BspEntity entity, GameObject brush)
        {
            // Only brushes with this classname are linked; every other brush passes through
            // untouched.
            if (MapBspGetters.GetClassname(entity) != "func_LocationSegmentTrigger")
                return;

            // The link goes both ways: the trigger points at its segment, and the segment lists
            // the trigger.
            var trigger = brush.GetComponent<LocationSegmentTrigger>();
            trigger.segment = _locationSegment;
            _locationSegment.triggers.Add(trigger);
        }
    }
}
