// Stand-in for Unity's Camera: an orthographic view (plain camera for this project's example; not Unity's code).
namespace UnityEngine
{
    /// <summary>
    /// Maps world, screen (pixels, Screen.width x Screen.height) and viewport (0..1) points through its
    /// transform, orthographicSize (half the view height in world units) and the screen's aspect.
    /// The returned z is the depth in front of the camera.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var cam in Host.ActiveComponents<Camera>())
                {
                    if (cam == null || !cam.enabled)
                    {
                        continue;
                    }
                    if (cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                    if (first == null)
                    {
                        first = cam;
                    }
                }
                return first;
            }
        }

        public float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            return new Vector3(
                0.5f + local.x / (2f * orthographicSize * aspect),
                0.5f + local.y / (2f * orthographicSize),
                local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = Screen.width > 0 ? position.x / Screen.width : 0f;
            float vy = Screen.height > 0 ? position.y / Screen.height : 0f;
            var local = new Vector3(
                (vx - 0.5f) * 2f * orthographicSize * aspect,
                (vy - 0.5f) * 2f * orthographicSize,
                position.z);
            return transform.TransformPoint(local);
        }
    }
}
