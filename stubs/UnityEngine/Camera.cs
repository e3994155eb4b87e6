// Stand-in for Unity's Camera, Canvas and CanvasGroup: they keep what is set and draw nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        public float aspect => (float)Screen.width / Screen.height;

        // The screen (pixels, origin bottom left) onto the view: position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographic
                ? orthographicSize
                : position.z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (position.x / Screen.width * 2f - 1f) * halfHeight * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * halfHeight;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        // The inverse of ScreenToWorldPoint: z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographic
                ? orthographicSize
                : local.z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (local.x / (halfHeight * aspect) + 1f) * 0.5f * Screen.width;
            float y = (local.y / halfHeight + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool blocksRaycasts = true;
    }
}
