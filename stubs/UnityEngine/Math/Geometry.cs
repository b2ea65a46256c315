// Stand-in for UnityEngine's Rect, Bounds and Random: only the members the project calls.

namespace UnityEngine
{
    public struct Rect
    {
        /// <summary>
        /// Only height is kept and x, y and width are dropped, while Unity's Rect stores all four.
        /// </summary>
        public Rect(float x, float y, float width, float height) { this.height = height; }

        public float height { get; }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 center { get; }
        public Vector3 size { get; }
    }

    public static class Random
    {
        private static global::System.Random s_rng = new global::System.Random(0);

        public static void InitState(int seed) => s_rng = new global::System.Random(seed);

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)s_rng.NextDouble() * (maxInclusive - minInclusive);
    }
}
