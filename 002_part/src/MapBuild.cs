/*
 * Shows one building or ground-object sprite on a map cell and owns the asset it loads.
 * SetBuildInfo first releases whatever the object held, then stores the cell info and version,
 * picks a scale from the sprite id, places the object, and loads the sprite either at once or
 * through a callback, depending on a fixed id set. locationChange turns the cell into a world
 * position and picks the depth and layers, treating ids in dicTileObj as flat tile objects.
 * Destroy releases the pending load and the asset the same way.
 */
using cfg;
using UnityEngine;

public class MapBuild : MapObject
{
    /// <summary>
    /// Scale for every sprite that SetBuildInfo does not exempt: x and y grow by 2.1 percent, and z
    /// stays 1.
    /// </summary>
    private static Vector3 m_InitObjScale = new Vector3(1.021f, 1.021f, 1.0f);

    //仿制定义层级
    static System.Collections.Generic.Dictionary<uint, bool> dicTileObj = new System.Collections.Generic.Dictionary<uint, bool>()
    {
        { 1218, true },　//特殊地格(传送点)
        { 10318, true },
        { 10319, true },
        { 10320, true },
        { 10321, true },
        { 10322, true },
        { 10323, true },
        { 10324, true },
        { 10325, true },
        { 10326, true },
        { 10327, true },
        { 10328, true },
        { 10329, true },
        { 10330, true },
        { 10331, true },
        { 10332, true },
        { 10333, true },
        { 10732, true },
        { 10733, true },
        { 10734, true },
        { 10735, true },
        { 10736, true },
        { 10737, true },
        { 10738, true },
        { 10739, true },
        { 10740, true },
        { 10741, true },
        { 10742, true },
        { 10743, true },
        { 10744, true },
        { 10745, true },
        { 10746, true },
        { 10747, true },
        { 17104, true },
        { 17105, true },
        { 17106, true },
        { 17107, true },
        { 17111, true },
        { 17112, true },
        { 17113, true },
        { 17114, true },
        { 17115, true },
        { 17116, true },
        { 17117, true },
        { 17118, true },
        { 17119, true },
        { 17120, true },
        { 17121, true },
        { 17122, true },
        { 17123, true },
        { 17124, true },
        { 17125, true },
        { 17126, true },
        { 11799, true },
        { 11800, true },
        { 11801, true },
        { 11802, true },
        { 11803, true },
    };

    /// <summary>
    /// Sprite ids that go through LoadSpriteAsync rather than the blocking LoadSprite. Only the
    /// keys are checked.
    /// </summary>
    static System.Collections.Generic.Dictionary<uint, bool> dicAsyncLoad = new System.Collections.Generic.Dictionary<uint, bool>()
    {
        { 10483, true },
        { 10475, true },
        { 10482, true },
        { 10467, true },
        { 10468, true },
        { 10465, true },
        { 10478, true },
        { 10479, true },
        { 10481, true },
        { 10402, true },
        { 17235, true },
        { 17241, true },
        { 17239, true },
    };

    public int version;

    private TileInfoTmp curInfo;
    /// <summary>
    /// Zero means no async load is outstanding. Otherwise this is the handle from LoadSpriteAsync,
    /// later passed to RemoveLoad.
    /// </summary>
    private int loadHandle = 0;
    /// <summary>
    /// Asset that must go back to DisposeAsset before another sprite is loaded or when the object
    /// is destroyed.
    /// </summary>
    private Object curAsset = null;

    public MapBuild(Transform transform) : base(transform, EMapTileType.BuildObj)
    {
    }

    public void SetBuildInfo(TileInfoTmp info, int version)
    {
        // The object can be reassigned while its previous async load is still outstanding, so that
        // load is removed before a new sprite is chosen.
        if (loadHandle != 0)
        {
            ExternalAbManager.RemoveLoad(loadHandle);
            loadHandle = 0;
        }
        if (curAsset != null)
        {
            ExternalAbManager.DisposeAsset(curAsset);
            curAsset = null;
        }

        curInfo = info;
        this.version = version;
        SetValid(true);
        uint spriteId = curInfo.spriteId;
        // These ids keep unit scale, as do the open range 15345 to 15415 and anything above
        // 200000. For example, 15344 gets m_InitObjScale while 15345 gets Vector3.one.
        if (spriteId == 10001 || spriteId == 10002 || spriteId == 10011 || spriteId == 10012
         || spriteId == 10601 || spriteId == 10600 || spriteId == 12926 || (spriteId > 15344 && spriteId < 15416) || spriteId > 200000)
        {
            transform.localScale = Vector3.one;
        }
        else
        {
            transform.localScale =m_InitObjScale;
        }

        // locationChange reads curInfo.spriteId, so curInfo already holds the new info by the time
        // the location is set.
        SetLocation(curInfo.locId, curInfo.col, curInfo.row);
        // Zero and ids of 500000 or more show no sprite. Returning here leaves loadHandle and
        // curAsset cleared. Ids from 200001 to 499999 still load, at unit scale.
        if (spriteId >= 500000 || spriteId == 0)
        {
            SetSprite(null);
            return;
        }

        if (dicAsyncLoad.ContainsKey(spriteId))
        {
            // No sprite is set here. onSpriteLoaded sets it when the load finishes.
            loadHandle = ExternalAbManager.LoadSpriteAsync(spriteId, onSpriteLoaded);
        }
        else
        {
            Sprite sprite = ExternalAbManager.LoadSprite(spriteId);
            SetSprite(sprite);
            curAsset = sprite;
        }
    }

    private void onSpriteLoaded(Object obj)
    {
        // The loaded object is kept even when it is not a Sprite, so it is still disposed later.
        // In that case SetSprite receives null from the failed cast.
        curAsset = obj;
        Sprite sprite = obj as Sprite;
        SetSprite(sprite);
    }

    public override void CleanState()
    {
        base.CleanState();

        // Replaces the last version once the base state is cleared. SetBuildInfo writes a real
        // version again on reuse.
        version = int.MinValue;
    }

    protected override void locationChange()
    {
        position3D = position;
        position3D.y += 0.01f;

        uint spriteId = curInfo.spriteId;
        // Ids in dicTileObj sit at the cell depth offset by -100, in the tile sorting layer. Every
        // other id takes its depth from the center of its footprint.
        if (dicTileObj.ContainsKey(spriteId))
        {
            position3D.z = -100 + MapManager.GetLocationDepth(col, row);
            SetLayer(true);
        }
        else
        {
            //位置偏移2019.9.11
            var picInfo = ExternalAbManager.GetStaticPicInfo(spriteId);
            // Example: col 10, row 5, atarix 3, atariy 2 gives (11, 4.5). A 1 by 1 footprint gives
            // the cell itself.
            Vector2 offsetPos = new Vector2(col, row) + new Vector2((picInfo.atarix - 1) * 0.5f, -(picInfo.atariy - 1) * 0.5f);

            position3D.z = MapManager.FloatLocationToWorldPosWithDepth(offsetPos).z;
            SetLayer(false);
        }

        transform.localPosition = position3D;
    }

    private void SetLayer(bool isTileObj)
    {
        if (isTileObj)
        {
            spRender.sortingLayerName = GlobalDefineHotfix.TileSortLayer;
            gameObject.layer = GlobalDefineHotfix.DefaultLayer;
        }
        else
        {
            spRender.sortingLayerName = GlobalDefineHotfix.DefaultSortLayer;
            gameObject.layer = GlobalDefineHotfix.BuildingLayer;
        }
    }

    public override void Destroy()
    {
        // The base object goes first, then the load handle and the asset are released exactly as
        // in SetBuildInfo.
        base.Destroy();
        if (loadHandle != 0)
        {
            ExternalAbManager.RemoveLoad(loadHandle);
            loadHandle = 0;
        }
        if (curAsset != null)
        {
            ExternalAbManager.DisposeAsset(curAsset);
            curAsset = null;
        }
    }
}
