// Stand-in for the Unity engine's pointer input, Camera, RectTransformUtility and Vector2Int. The
// host presses a mouse button at a screen point with Input.Press; the press is seen by the next
// frame's updates only. Screen points are the UI's own coordinates (the camera does no projection).
using System;

namespace UnityEngine
{
    public static class Input
    {
        private static bool s_Down;
        private static bool s_Pending;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>Presses button 0 at the point for the next frame.</summary>
        public static void Press(Vector2 position)
        {
            mousePosition = position;
            s_Pending = true;
        }

        internal static void BeginFrame()
        {
            s_Down = s_Pending;
            s_Pending = false;
        }

        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
    }

    public class Camera : Behaviour
    {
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

    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public static Vector2Int one => new Vector2Int(1, 1);
        public static Vector2Int FloorToInt(Vector2 v) => new Vector2Int((int)Math.Floor(v.x), (int)Math.Floor(v.y));
        public static Vector2Int operator +(Vector2Int a, Vector2Int b) => new Vector2Int(a.x + b.x, a.y + b.y);
        public static Vector2Int operator *(Vector2Int a, int d) => new Vector2Int(a.x * d, a.y * d);
    }
}
