// Stand-in for UnityEngine.Camera (Unity engine): renders nothing; screen and world points convert by orthographic math
// over the Screen's pixels and the camera's transform.
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public void Render() { }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * pixelWidth / pixelHeight;
            var local = new Vector3((position.x / pixelWidth * 2f - 1f) * w, (position.y / pixelHeight * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * pixelWidth / pixelHeight;
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / w + 1f) / 2f * pixelWidth, (local.y / h + 1f) / 2f * pixelHeight, local.z);
        }
    }
}
