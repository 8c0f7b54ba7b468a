/*
 * Scales textures by nearest pixel and adds Transform helpers that cast to RectTransform or
 * destroy every child.
 */
using UnityEngine;

public static class CommonUtils
{
    /// <summary>A copy scaled to the width, keeping the aspect (nearest pixel).</summary>
    public static Texture2D ScaleImg(Texture2D source, int width)
    {
        // Height keeps the aspect and is at least 1: a 200x100 source scaled to width 50 gives
        // 100*50/200 = 25.
        int height = Mathf.Max(1, source.height * width / Mathf.Max(1, source.width));
        Color32[] from = source.GetPixels32(), to = new Color32[width * height];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                to[y * width + x] = from[y * source.height / height * source.width + x * source.width / width];
        var scaled = new Texture2D(width, height);
        scaled.SetPixels32(to);
        scaled.Apply();
        return scaled;
    }
}

public static class TransformExtension
{
    public static RectTransform rectTransform(this Transform transform)
    {
        // Null when the transform is not a RectTransform.
        return transform as RectTransform;
    }

    /// <summary>Destroys every child of the transform.</summary>
    public static void RemoveChildren(this Transform transform)
    {
        // Object.Destroy waits until the end of the frame, so the children still exist while this
        // loop runs.
        foreach (Transform child in transform) Object.Destroy(child.gameObject);
    }
}
