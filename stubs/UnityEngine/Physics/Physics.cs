// Stand-in for UnityEngine's physics: box colliders, ray and box queries, and trigger enter/exit messages.
// Queries see the collider poses of the last sync (SyncTransforms, Simulate or the frame's own step), as with
// Physics.autoSyncTransforms off. There are no rigidbodies and no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        private struct Box
        {
            public Vector3 Center;
            public Quaternion Rotation;
            public Vector3 Half;
        }

        private static readonly List<(BoxCollider collider, Box box)> Synced = new();
        private static HashSet<(Collider, Collider)> _touching = new();

        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>Takes the current transforms of every active collider in the loaded scenes.</summary>
        public static void SyncTransforms()
        {
            Synced.Clear();
            foreach (BoxCollider c in Object.FindObjectsByType<BoxCollider>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
                if (c.enabled) Synced.Add((c, WorldBox(c)));
        }

        /// <summary>A step syncs the colliders and sends the trigger messages; nothing moves by itself.</summary>
        public static void Simulate(float step)
        {
            // The step is ignored, unlike Unity, which advances the simulation by it.
            SyncTransforms();
            UpdateTriggers();
        }

        internal static void StepFrame() => Simulate(Time.FrameDelta);

        internal static void Reset()
        {
            Synced.Clear();
            _touching = new HashSet<(Collider, Collider)>();
        }

        /// <summary>The nearest hit; a ray that starts inside a box does not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The default layerMask of -1 includes layer 2, unlike Unity, whose Raycast defaults
            // to DefaultRaycastLayers.
            Vector3 dir = direction.normalized;
            hitInfo = default;
            foreach (var (collider, box) in Candidates(layerMask, queryTriggerInteraction))
                if (RayBox(origin, dir, box, out float distance) && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                    hitInfo = new RaycastHit { point = origin + dir * distance, distance = distance, collider = collider };
            return hitInfo.collider != null;
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation,
            int mask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var query = new Box { Center = center, Rotation = orientation, Half = halfExtents };
            int count = 0;
            foreach (var (collider, box) in Candidates(mask, queryTriggerInteraction))
            {
                if (count == results.Length) break;
                if (Overlap(query, box)) results[count++] = collider;
            }
            return count;
        }

        /// <summary>UseGlobal hits triggers, as the engine's default setting does.</summary>
        private static IEnumerable<(BoxCollider, Box)> Candidates(int layerMask, QueryTriggerInteraction query)
        {
            bool hitTriggers = query != QueryTriggerInteraction.Ignore;
            return Synced.Where(s => !s.collider.IsDestroyed && (layerMask & (1 << s.collider.gameObject.layer)) != 0
                                     && (hitTriggers || !s.collider.isTrigger));
        }

        /// <summary>A trigger pair is any two overlapping colliders of different roots where one is a trigger; both
        /// sides get OnTriggerEnter when the pair starts touching and OnTriggerExit when it stops.</summary>
        private static void UpdateTriggers()
        {
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < Synced.Count; i++)
                for (int j = i + 1; j < Synced.Count; j++)
                {
                    var (a, boxA) = Synced[i];
                    var (b, boxB) = Synced[j];
                    // Unity sends trigger messages only when one of the pair has a Rigidbody; this
                    // stub needs none and skips pairs under the same root instead.
                    if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root && Overlap(boxA, boxB))
                        now.Add((a, b));
                }
            HashSet<(Collider, Collider)> before = _touching;
            _touching = now;
            foreach (var pair in before)
                if (!now.Contains(pair) && !pair.Item1.IsDestroyed && !pair.Item2.IsDestroyed) Send(pair, "OnTriggerExit");
            foreach (var pair in now)
                if (!before.Contains(pair)) Send(pair, "OnTriggerEnter");
        }

        private static void Send((Collider a, Collider b) pair, string message)
        {
            foreach (MonoBehaviour mb in pair.a.GetComponents<MonoBehaviour>()) Engine.SendMessage(mb, message, pair.b);
            foreach (MonoBehaviour mb in pair.b.GetComponents<MonoBehaviour>()) Engine.SendMessage(mb, message, pair.a);
        }

        private static Box WorldBox(BoxCollider c)
        {
            Vector3 scale = c.transform.lossyScale;
            return new Box
            {
                Center = c.transform.TransformPoint(c.center),
                Rotation = c.transform.rotation,
                Half = new Vector3(Mathf.Abs(c.size.x * scale.x), Mathf.Abs(c.size.y * scale.y), Mathf.Abs(c.size.z * scale.z)) * 0.5f
            };
        }

        private static bool RayBox(Vector3 origin, Vector3 dir, Box box, out float distance)
        {
            Quaternion inverse = Quaternion.Inverse(box.Rotation);
            Vector3 o = inverse * (origin - box.Center), d = inverse * dir;
            float[] oc = { o.x, o.y, o.z }, dc = { d.x, d.y, d.z }, h = { box.Half.x, box.Half.y, box.Half.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dc[i]) < 1e-8f)
                {
                    if (oc[i] < -h[i] || oc[i] > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - oc[i]) / dc[i], t2 = (h[i] - oc[i]) / dc[i];
                float enter = Mathf.Min(t1, t2), exit = Mathf.Max(t1, t2);
                if (enter > near) { near = enter; axis = i; }
                far = Mathf.Min(far, exit);
                if (near > far) return false;
            }
            if (axis < 0 || near < 0f) return false;
            distance = near;
            return true;
        }

        /// <summary>Separating-axis test of two oriented boxes: the three face axes of each and their nine cross
        /// products.</summary>
        private static bool Overlap(Box a, Box b)
        {
            Vector3[] axesA = { a.Rotation * Vector3.right, a.Rotation * Vector3.up, a.Rotation * Vector3.forward };
            Vector3[] axesB = { b.Rotation * Vector3.right, b.Rotation * Vector3.up, b.Rotation * Vector3.forward };
            var axes = new List<Vector3>(axesA);
            axes.AddRange(axesB);
            foreach (Vector3 u in axesA)
                foreach (Vector3 v in axesB)
                {
                    Vector3 cross = Vector3.Cross(u, v);
                    if (cross.sqrMagnitude > 1e-6f) axes.Add(cross.normalized);
                }
            Vector3 between = b.Center - a.Center;
            foreach (Vector3 axis in axes)
            {
                float ra = Project(a.Half, axesA, axis), rb = Project(b.Half, axesB, axis);
                if (Mathf.Abs(Vector3.Dot(between, axis)) >= ra + rb) return false;
            }
            return true;
        }

        private static float Project(Vector3 half, Vector3[] axes, Vector3 axis) =>
            half.x * Mathf.Abs(Vector3.Dot(axes[0], axis)) + half.y * Mathf.Abs(Vector3.Dot(axes[1], axis)) + half.z * Mathf.Abs(Vector3.Dot(axes[2], axis));
    }
}
