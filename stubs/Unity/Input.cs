// Stand-in for the Unity engine's mouse input, EventSystem pointer test and RectTransformUtility: the host
// presses, releases and moves the mouse (Host.MouseDown/MouseUp/MouseMove); a press or
// release is seen by the next frame only. Screen points are the UI's own coordinates.
namespace UnityEngine
{
    public static class Input
    {
        internal static readonly bool[] s_Down = new bool[3], s_Up = new bool[3];
        internal static bool s_OverUI;

        static Input()
        {
            Engine.Ticks += () =>
            {
                System.Array.Clear(s_Down, 0, 3);
                System.Array.Clear(s_Up, 0, 3);
            };
        }

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) => s_Down[button];
        public static bool GetMouseButtonUp(int button) => s_Up[button];
    }

    public static class RectTransformUtility
    {
        /// <summary>Whether the point lies in the rect of its size and pivot around its position.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 size = rect.sizeDelta, pos = rect.position;
            var r = new Rect(pos.x - size.x * rect.pivot.x, pos.y - size.y * rect.pivot.y, size.x, size.y);
            return r.Contains(screenPoint);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>Whether the pointer is over a UI object, as the host reported it.</summary>
        public bool IsPointerOverGameObject() => Input.s_OverUI;
    }
}
