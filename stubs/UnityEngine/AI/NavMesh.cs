// Stand-in for UnityEngine.AI's NavMesh: the walkable area is the top faces of the solid (non-trigger) box
// colliders on the Environment layer, read from the scenes as they are now. Paths are straight lines; a line that
// leaves the walkable area has no complete path.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public enum NavMeshPathStatus { PathComplete, PathInvalid }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = System.Array.Empty<Vector3>();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        private const float StepHeight = 0.5f;
        private const float SampleSpacing = 0.1f;

        /// <summary>The nearest point of the walkable area within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // areaMask is never read here, so every surface counts, while Unity keeps only the
            // areas whose bits are set in the mask.
            hit = new NavMeshHit { distance = float.PositiveInfinity };
            foreach (BoxCollider surface in Surfaces())
            {
                Vector3 nearest = NearestOnTop(surface, sourcePosition);
                float distance = Vector3.Distance(nearest, sourcePosition);
                if (distance <= maxDistance && distance < hit.distance)
                    hit = new NavMeshHit { position = nearest, distance = distance, hit = true };
            }
            return hit.hit;
        }

        /// <summary>True when the straight line from source to target leaves the walkable area; the callers discard
        /// the hit, so it is left empty.</summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = default;
            List<BoxCollider> surfaces = Surfaces();
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(sourcePosition, targetPosition) / SampleSpacing));
            for (int i = 0; i <= steps; i++)
            {
                Vector3 point = Vector3.Lerp(sourcePosition, targetPosition, (float)i / steps);
                if (!surfaces.Exists(s => IsOnTop(s, point))) return true;
            }
            return false;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            bool straight = !Raycast(sourcePosition, targetPosition, out _, areaMask);
            path.corners = straight ? new[] { sourcePosition, targetPosition } : System.Array.Empty<Vector3>();
            path.status = straight ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            return straight;
        }

        private static List<BoxCollider> Surfaces()
        {
            int environment = LayerMask.NameToLayer("Environment");
            var surfaces = new List<BoxCollider>();
            foreach (BoxCollider c in Object.FindObjectsByType<BoxCollider>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
                if (c.enabled && !c.isTrigger && c.gameObject.layer == environment) surfaces.Add(c);
            return surfaces;
        }

        private static Vector3 ToTopLocal(BoxCollider box, Vector3 point, out Vector3 half)
        {
            half = Vector3.Scale(box.size * 0.5f, box.transform.lossyScale);
            Vector3 center = box.transform.TransformPoint(box.center);
            return Quaternion.Inverse(box.transform.rotation) * (point - center);
        }

        private static Vector3 NearestOnTop(BoxCollider box, Vector3 point)
        {
            Vector3 local = ToTopLocal(box, point, out Vector3 half);
            // The whole top face counts, right up to its edges, whereas a baked NavMesh is inset
            // from edges and walls by the agent radius.
            var onTop = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), half.y, Mathf.Clamp(local.z, -half.z, half.z));
            return box.transform.TransformPoint(box.center) + box.transform.rotation * onTop;
        }

        private static bool IsOnTop(BoxCollider box, Vector3 point)
        {
            Vector3 local = ToTopLocal(box, point, out Vector3 half);
            return Mathf.Abs(local.x) <= half.x + 1e-4f && Mathf.Abs(local.z) <= half.z + 1e-4f && Mathf.Abs(local.y - half.y) <= StepHeight;
        }
    }
}
