// Stand-in for the Unity engine's orthographic Camera and its screen-to-world mapping.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>Screen pixels (origin bottom left) to the world point they show.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                c.y + (position.y / Screen.height * 2 - 1) * orthographicSize, position.z);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        BeforeImageEffects,
        AfterForwardAlpha
    }
}
