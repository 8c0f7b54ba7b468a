// Stand-in for the Unity engine's SpriteRenderer: it holds the sprite and how it is drawn.
namespace UnityEngine
{
    public enum SpriteDrawMode
    {
        Simple,
        Sliced,
        Tiled
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Vector2 size { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }
}
