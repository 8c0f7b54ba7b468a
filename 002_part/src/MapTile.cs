/*
 * Makes a map object a ground tile that can carry two pooled markers from MapManager: a warp
 * marker when its cell is a warp point, and a route arrow when its locId has an entry in the
 * navigation dictionary. Markers are taken from the pools when a placement needs them. They are
 * handed back when the tile is hidden, moved to a cell without them, cleared or destroyed. Each
 * marker is a single field that is checked before taking another, so a tile holds at most one of
 * each.
 */
using UnityEngine;

public class MapTile : MapObject
{
    /// <summary>
    /// Set by the constructor and not read by any code in this class.
    /// </summary>
    public Vector2Int tileId;
    private Transform warp;
    private Transform navigateNode;
    
    public MapTile(Transform transform, Vector2Int tileId) : base(transform, EMapTileType.MapTile)
    {
        this.tileId = tileId;
    }

    public override void SetValid(bool valid)
    {
        // The early return means a marker is recycled only once, when the tile actually changes
        // from shown to hidden.
        if (isValid == valid)
            return;

        base.SetValid(valid);

        if (!isValid)
        {
            if (warp != null)
            {
                warp.localPosition = invalidPosition;
                MonoSingleton<MapManager>.instance.RecyleWarp(warp);
                warp = null;
            }

            if (navigateNode != null)
            {
                navigateNode.localPosition = invalidPosition;
                mapMgr.RecyleNavigateNode(navigateNode);
                navigateNode = null;
            }
        }
    }

    /// <summary>
    /// Called on each SetLocation, so a reused tile picks up, keeps or drops its markers for the new cell.
    /// </summary>
    protected override void locationChange()
    {
        base.locationChange();

        if (mapMgr.IsWarpPoint(col, row))
        {
            if(warp==null)
            {
                warp = mapMgr.GetWarp();
            }

            Vector3 warpPosition = position3D;
            // The warp keeps the tile's x and y, but its z is 0.0001 less than the depth-adjusted
            // z of the cell, not the tile's flat z of 0.
            warpPosition.z = MapManager.FloatLocationToWorldPosWithDepth(new Vector2(col, row)).z - .0001f;

            warp.localPosition = warpPosition;
        }
        else if (warp != null)
        {
            // A cell without a warp gives its marker back to the pool.
            warp.localPosition = invalidPosition;
            MonoSingleton<MapManager>.instance.RecyleWarp(warp);
            warp = null;
        }

        // Route arrows are keyed by locId, so a tile moved onto a route cell shows its arrow
        // again, and one moved off the route drops it.
        if (mapMgr.dicNavigateNode.TryGetValue(locId, out Quaternion rotation))
        {
            Vector3 navigatePosition = position3D;
            // Starting from the tile's z of 0, this puts the arrow at -0.01.
            navigatePosition.z -= .01f;

            if (navigateNode == null)
            {
                navigateNode = mapMgr.GetNavigateNode();
            }
            navigateNode.localPosition = navigatePosition;
            navigateNode.rotation = rotation;
        }
        else
        {
            ClearNavigate();
        }
    }

    public void ShowNavigate(Quaternion rotation)
    {
        // Uses the same placement as a relocation, but takes the rotation from the caller instead
        // of the navigation dictionary, and it reuses a node the tile already holds.
        if(navigateNode == null)
        {
            navigateNode = mapMgr.GetNavigateNode();
        }

        Vector3 navigatePosition = position3D;
        navigatePosition.z -= .01f;

        navigateNode.localPosition = navigatePosition;
        navigateNode.rotation = rotation;
    }

    public void ClearNavigate()
    {
        // Does nothing when the tile holds no arrow.
        if (navigateNode != null)
        { 
            navigateNode.localPosition = invalidPosition;
            mapMgr.RecyleNavigateNode(navigateNode);
            navigateNode = null;
        }
    }

    public override void Destroy()
    {
        // Markers are returned before base.Destroy, because that sets mapMgr to null and
        // ClearNavigate needs mapMgr to recycle the node.
        ClearNavigate();
        if (warp != null)
        {
            warp.localPosition = invalidPosition;
            MonoSingleton<MapManager>.instance.RecyleWarp(warp);
            warp = null;
        }
        base.Destroy();
    }
}
