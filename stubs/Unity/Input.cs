// Stand-in for the Unity engine's mouse input and EventSystem pointer test: the host presses, releases
// and moves the mouse (Host.MouseDown/MouseUp/MouseMove); a press or release is seen for one frame.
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
