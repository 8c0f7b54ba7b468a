using UnityEngine;

public static class TransformExtensions
{
    /// <summary>Destroys every child of the transform.</summary>
    public static void RemoveChildren(this Transform transform)
    {
        foreach (Transform child in transform) Object.Destroy(child.gameObject);
    }
}
