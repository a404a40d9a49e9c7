// Part of the stand-in for Unity 4's UnityEngine: Camera, orthographic, over the whole screen.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera tagged "MainCamera".
        public static Camera main => Object.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        // Screen x, y in pixels (origin bottom-left); z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Quaternion r = transform.rotation;
            float h = orthographicSize;
            return transform.position
                + r * Vector3.right * ((p.x / Screen.width * 2 - 1) * h * aspect)
                + r * Vector3.up * ((p.y / Screen.height * 2 - 1) * h)
                + r * Vector3.forward * p.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Quaternion r = transform.rotation;
            Vector3 d = p - transform.position;
            float h = orthographicSize;
            return new Vector3(
                (Vector3.Dot(d, r * Vector3.right) / (h * aspect) + 1) / 2 * Screen.width,
                (Vector3.Dot(d, r * Vector3.up) / h + 1) / 2 * Screen.height,
                Vector3.Dot(d, r * Vector3.forward));
        }

        // Starts on the near plane and looks along the camera's forward direction.
        public Ray ScreenPointToRay(Vector3 p) =>
            new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * Vector3.forward);
    }
}
