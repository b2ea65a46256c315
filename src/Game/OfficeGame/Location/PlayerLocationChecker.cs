using Code.Infrastructure.Camera;
using Reflex.Attributes;
using UnityEngine;

namespace Code.Game.OfficeGame.Location
{
    /// <summary>
    /// Tracks the current and previous segment, from trigger enter and exit events.
    /// </summary>
    public class PlayerLocationChecker : MonoBehaviour
    {
        private LocationSegment _currentSegment;
        private LocationSegment _previousSegment;

        [Inject] private CameraStateMachine _cameraStateMachine;

        private void OnTriggerEnter(Collider other)
        {
            if (!other.TryGetComponent(out LocationSegmentTrigger segment))
                return;

            Debug.Log("Entered " + segment.segment.locationID);

            // The segment left behind is kept so leaving the new one can restore it.
            _previousSegment = _currentSegment;
            _currentSegment = segment.segment;
        }

        private void OnTriggerExit(Collider other)
        {
            if (!other.TryGetComponent(out LocationSegmentTrigger segment))
                return;

            Debug.Log("Exited " + segment.segment.locationID);

            // Leaving a segment that is not the current one, such as an overlap already left,
            // changes nothing.
            if (_currentSegment != segment.segment)
                return;

            // Swapping returns to the previous segment and keeps the one just left as previous.
            var tmp = _currentSegment;
            _currentSegment = _previousSegment;
            _previousSegment = tmp;
        }
    }
}
