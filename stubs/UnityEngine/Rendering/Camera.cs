// Stand-in for Unity's Camera (UnityEngine): projection settings (orthographic size or field of view), the
// world-to-camera matrix (from the transform unless set), and the conversions between world, viewport and screen
// points computed from them and the Screen size. Camera.main is the first enabled camera tagged "MainCamera".
// Nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_Enabled = new List<Camera>();

        Matrix4x4? m_WorldToCamera;

        public static Camera main
        {
            get
            {
                foreach (var c in s_Enabled)
                    if (c != null && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        void OnEnable() { if (!s_Enabled.Contains(this)) s_Enabled.Add(this); }
        void OnDisable() => s_Enabled.Remove(this);

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        // Camera space looks down -z (as in Unity): the inverse of the camera's unscaled pose, z flipped.
        public Matrix4x4 worldToCameraMatrix
        {
            get => m_WorldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            set => m_WorldToCamera = value;
        }

        // Half height of the view, in world units, at the given distance in front of the camera.
        float HalfHeight(float distance) => orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = worldToCameraMatrix.MultiplyPoint3x4(position);
            float depth = -p.z;
            float h = HalfHeight(depth);
            if (h == 0f) return new Vector3(0.5f, 0.5f, depth);
            return new Vector3(p.x / (2f * h * aspect) + 0.5f, p.y / (2f * h) + 0.5f, depth);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            Vector3 p = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, -position.z);
            return worldToCameraMatrix.inverse.MultiplyPoint3x4(p);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
    }
}
