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

            // Leaving a segment that is not the current one changes nothing, except that a
            // previous segment once left can no longer be restored.
            if (_currentSegment != segment.segment)
            {
                if (_previousSegment == segment.segment)
                    _previousSegment = null;
                return;
            }

            // Returns to the previous segment; the one just left is not kept, since leaving the
            // restored segment must not bring it back.
            _currentSegment = _previousSegment;
            _previousSegment = null;
        }
    }
}
