/*
 * Support code for map and event logic: a three-argument event, a Destroy alias for event handles,
 * and an eight-way direction table that turns grid offsets into EDirection and back. It also holds
 * camera-bounds helpers, a holder of render settings for occlusion drawing, object cloning, a
 * CRC-16 and an inspector attribute. The direction conversions depend on s_Fronts listing its
 * steps in EDirection's order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Hotfix.Core;
using UnityEngine;
using UnityEngine.Rendering;

namespace Hotfix.Core
{
    public class MEvent<T1, T2, T3> : MEventBase<Action<T1, T2, T3>>
    {
        public void Dispatch(T1 arg1, T2 arg2, T3 arg3)
        {
            // Each listener returned by the base's Calls() receives the same three arguments in
            // turn.
            foreach (Action<T1, T2, T3> call in Calls()) call(arg1, arg2, arg3);
        }
    }

    public static class MEventHandleExtensions
    {
        public static void Destroy(this MEventHandle handle)
        {
            // Destroy is another name for Dispose on the handle.
            handle.Dispose();
        }
    }
}

/// <summary>The eight directions on the map grid; None for no offset.</summary>
public enum EDirection
{
    None,
    Up,
    UpRight,
    Right,
    DownRight,
    Down,
    DownLeft,
    Left,
    UpLeft
}

public static class MapExtensions
{
    /// <summary>
    /// Indexed by EDirection: entry i is the one-cell step of direction i, so None is (0,0), Up is
    /// +y and Right is +x.
    /// </summary>
    private static readonly Vector2Int[] s_Fronts =
    {
        new Vector2Int(0, 0), new Vector2Int(0, 1), new Vector2Int(1, 1), new Vector2Int(1, 0), new Vector2Int(1, -1),
        new Vector2Int(0, -1), new Vector2Int(-1, -1), new Vector2Int(-1, 0), new Vector2Int(-1, 1)
    };

    public static string ToStr(this byte[] bytes, int start, int length)
    {
        // Bytes above 127 are not ASCII and come out as '?' in the string.
        return Encoding.ASCII.GetString(bytes, start, length);
    }

    /// <summary>The direction of an offset: its signs on each axis.</summary>
    public static EDirection DiamondVector2IntToDirection(this Vector2Int offset)
    {
        // Only the signs count, so (3,-5) becomes (1,-1), found at index 4, DownRight. A zero
        // offset gives None. Every sign pair is in the table, so IndexOf cannot return -1 here.
        return (EDirection)Array.IndexOf(s_Fronts, new Vector2Int(Math.Sign(offset.x), Math.Sign(offset.y)));
    }

    /// <summary>The one-cell step of a direction.</summary>
    public static Vector2Int GetFront(this EDirection direction)
    {
        // A value outside 0 to 8 throws IndexOutOfRangeException.
        return s_Fronts[(int)direction];
    }

    public static Bounds OrthographicBounds(this Camera camera)
    {
        // orthographicSize is half the view height, and the width is the height times the aspect.
        // Size 5 at 16:9 gives 10 by about 17.78 world units, with depth 0.
        float height = camera.orthographicSize * 2;
        return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0));
    }

    /// <summary>Stretches the sprite over the camera's view, centred on the camera.</summary>
    public static void AdaptSpriteRender(this SpriteRenderer renderer, Camera camera)
    {
        Bounds view = camera.OrthographicBounds();
        renderer.size = view.size;
        Vector3 position = view.center;
        // The sprite keeps its own depth; only x and y follow the camera.
        position.z = renderer.transform.position.z;
        renderer.transform.position = position;
    }
}

/// <summary>Draws its object over whatever hides it, from the given camera pass.</summary>
public class RenderOcclusionShowEffect : MonoBehaviour
{
    public Camera RenderCamera { get; private set; }
    public CameraEvent RenderEvent { get; private set; }
    public int RenderOrder { get; private set; }

    public static RenderOcclusionShowEffect Get(GameObject go)
    {
        return go.GetComponent<RenderOcclusionShowEffect>() ?? go.AddComponent<RenderOcclusionShowEffect>();
    }

    public void SetRenderState(Camera camera, CameraEvent cameraEvent, int order)
    {
        RenderCamera = camera;
        RenderEvent = cameraEvent;
        RenderOrder = order;
    }
}

public static partial class Util
{
    public static GameObject Clone(GameObject template, Transform parent)
    {
        return UnityEngine.Object.Instantiate(template, parent);
    }
}

public static partial class ConvertUtils
{
    /// <summary>CRC-16/T10-DIF: polynomial 0x8BB7, initial value 0, not reflected, no final xor.</summary>
    public static class CRC16_T10DIF
    {
        public static int Compute(byte[] bytes)
        {
            int crc = 0;
            foreach (byte b in bytes)
            {
                // The byte is xored into the top of the 16-bit register. Each of the eight shifts
                // then xors in the polynomial when bit 15 was set, and the 0xFFFF mask keeps the
                // register at 16 bits. An empty array returns 0.
                crc ^= b << 8;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? (crc << 1 ^ 0x8BB7) & 0xFFFF : crc << 1 & 0xFFFF;
            }
            return crc;
        }
    }
}

/// <summary>Shows a serialized field greyed out in the inspector.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : Attribute
{
}
