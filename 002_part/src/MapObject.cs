/*
 * Wraps a scene transform and its SpriteRenderer as a map object that can be placed on a grid
 * cell, shown or hidden, and reset for reuse. SetLocation stores the cell, converts it to a world
 * position through MapManager and calls the overridable locationChange to place the transform.
 * SetValid then either keeps the transform at that position or parks it at a far-off point.
 * Destroy drops all references, and the object cannot be used after that.
 */
using UnityEngine;

public class MapObject
{
    protected SpriteRenderer spRender;
    /// <summary>
    /// Hidden objects are moved to this far-off point; they are not deactivated.
    /// </summary>
    protected static readonly Vector3 invalidPosition = new Vector3(-999999, -999999, -999999);
    protected Vector3 position3D;

    protected MapManager mapMgr;

    public EMapTileType type { get; private set; }
    public int row { get; private set; }
    public int col { get; private set; }
    public int locId { get; private set; }
    public Vector2 position { get; private set; }
    public Transform transform { get; private set; }
    public GameObject gameObject { get; private set; }
    public bool isValid { get; protected set; }



    public MapObject(Transform transform, EMapTileType type)
    {
        this.transform = transform;
        this.type = type;

        gameObject = transform.gameObject;
        spRender = gameObject.GetComponent<SpriteRenderer>();
        mapMgr = MonoSingleton<MapManager>.instance;
    }

    public void SetSprite(Sprite sprite)
    {
        spRender.sprite = sprite;
        if (sprite != null)
        {
            // Converts pixel size to world units at 0.01 per pixel, and map tiles get one extra
            // pixel of height: a 128x64 sprite gives a tile size of (1.28, 0.65) and (1.28, 0.64)
            // for other types.
            spRender.size = type == EMapTileType.MapTile ? (sprite.rect.size + Vector2.up) * .01f : sprite.rect.size * .01f;
        }
    }

    public virtual void SetValid(bool valid)
    {
        isValid = valid;
        // Reads position3D, so hiding and then showing again puts the object back at its last
        // placed cell.
        transform.localPosition = isValid ? position3D : invalidPosition;
    }

    protected virtual void locationChange()
    {
        // The Vector2 becomes a Vector3 with z 0, which subclasses offset their markers from.
        position3D = position;
        transform.localPosition = position3D;
    }

    public virtual void CleanState()
    {
        locId = 0;
        row = col = 0;
        SetValid(false);
        SetSprite(null);
    }

    public void SetLocation(int locId, int col, int row)
    {
        this.locId = locId;
        this.col = col;
        this.row = row;

        // Fields are set before this, so overrides of locationChange can read the new col, row and
        // locId.
        position = MapManager.LocationToWorldPos(col, row);

        locationChange();
    }

    public virtual void Destroy()
    {
        if (gameObject == null)
            return;
        gameObject = null;
        transform = null;
        spRender.sprite = null;
        spRender = null;
        mapMgr = null;
    }
}
