// Stand-in for UnityEngine.Camera: a perspective view through its transform onto a fixed-size screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        /// <summary>Called for each camera that renders when no render pipeline is set.</summary>
        public static CameraCallback onPreCull;

        [SerializeField] private float m_FieldOfView = 60f; // vertical, in degrees
        [SerializeField] private int m_PixelWidth = 1920;
        [SerializeField] private int m_PixelHeight = 1080;

        /// <summary>Pixels from the bottom-left corner; z is the distance along the camera's forward (negative
        /// behind it, where x and y come out mirrored).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfHeight = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            float halfWidth = halfHeight * m_PixelWidth / m_PixelHeight;
            return new Vector3(
                (1f + local.x / halfWidth) * 0.5f * m_PixelWidth,
                (1f + local.y / halfHeight) * 0.5f * m_PixelHeight,
                local.z);
        }
    }
}
