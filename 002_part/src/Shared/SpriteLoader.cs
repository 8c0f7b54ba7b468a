using UnityEngine;
using UnityEngine.UI;

/// <summary>Loads sprites into an Image by asset path (art is loaded by path, case aside).</summary>
public class SpriteLoader : MonoBehaviour
{
    public static SpriteLoader Get(GameObject go)
    {
        return go.GetComponent<SpriteLoader>() ?? go.AddComponent<SpriteLoader>();
    }

    public void SetToNull()
    {
        Image image = GetComponent<Image>();
        if (image != null) image.sprite = null;
    }
}

public static class SpriteLoaderExtension
{
    public static Image LoadSpriteFromProject(this Image image, string assetPath)
    {
        image.sprite = Resources.Load<Sprite>(assetPath.ToLowerInvariant());
        return image;
    }
}
