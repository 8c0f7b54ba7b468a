/*
 * Runs the isometric field map for the game scene. It loads a floor's map data, draws only the
 * tiles, objects and sound markers around a center cell using pooled objects, and converts between
 * diamond grid cells and world positions. It also turns mouse input into walk requests.
 * LoadMapByFloor fills currentMapData and rebuilds the A* grid; DrawMapAtLocation or ReDrawMap
 * then calls internalDraw, which shifts the cell offsets precomputed by resizeMapView onto the new
 * center and may fire that cell's map event. The same component swaps in a full-screen battle
 * backdrop during battles, shows path arrows on tiles, and pauses a walk at an enemy cell until
 * the dialog or battle is over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UniRx;
using Hotfix.Core;
using UnityEngine.Rendering;
using cfg;

/// <summary>
/// Single scene component. Start wires up the pathfinders, render layers, battle renderers and
/// cursor, and Update does nothing until InitPlayerReference has run.
/// </summary>
public class MapManager : MonoSingleton<MapManager>
{
    /// <summary>
    /// When true, Update ignores left clicks on the map; Start and OnDestroy reset it to false.
    /// </summary>
    public bool IsNpcLookFlag = false;
    #region Tile Const Define

    static Dictionary<uint, bool> dicTileObj = new Dictionary<uint, bool>
    {
        { 1218, true },
        { 17111, true },
        { 17115, true },
        { 17116, true },
        { 17124, true },
        { 17125, true },
        { 17126, true },
    };

    /// <summary>
    /// Shared by all instances and created only by Preload, so Preload must run before
    /// GetTileSprite or internalDraw draws a tile.
    /// </summary>
    static TileSpriteAtlas mTileAtlas;
    /// <summary>
    /// Pixels per world unit; the tile sizes below divide by it.
    /// </summary>
    public const float GRID_SIZE = 64;
    public const float GRID_DISTANCE_SIZE = GRID_SIZE / 100;
    /// <summary>
    /// Weight on world x in GetPositionWithDepth and FloatLocationToWorldPosWithDepth, so objects
    /// at the same screen height still get distinct z values.
    /// </summary>
    public const float MAP_OBJECT_RENDER_OFFSET = -0.001f;
    public const float PLAYER_RENDER_OFFSET = -0.00099f;

    /// <summary>
    /// tile纹理图片宽度
    /// </summary>
    public const int TILE_PIXEL_WIDTH = 64;

    /// <summary>
    /// tile纹理图片高度
    /// </summary>
    public const int TILE_PIXEL_HEIGHT = 48;

    /// <summary>
    /// 对角线tile宽度
    /// </summary>
    public const float TILE_WITDH = TILE_PIXEL_WIDTH / GRID_SIZE;

    /// <summary>
    /// 对角线tile高度
    /// </summary>
    public const float TILE_HEIGHT = TILE_PIXEL_HEIGHT / GRID_SIZE;
    /// <summary>
    /// With 64 by 48 pixel textures, a diamond cell is 1.0 by 0.75 world units, so the half sizes
    /// used by LocationToWorldPos are 0.5 and 0.375.
    /// </summary>
    public const float HALF_TILE_WIDTH = TILE_WITDH / 2.0f;
    public const float HALF_TILE_HEIGHT = TILE_HEIGHT / 2.0f;
    /// <summary>
    /// Sentinel that no real center can equal. Writing it to curMapCenterLoc makes the next
    /// internalDraw redraw even at the same location.
    /// </summary>
    static Vector2Int invalidLocation { get; } = new Vector2Int(int.MinValue, int.MinValue);

    public const string WarpName = "Warp";

    /// <summary>
    /// Bit 12 of a cell's event word marks a warp source. GetMapEvent and SendEventAtLocation keep
    /// only the low 12 bits (0x0FFF) as the event type, so this flag never changes the type.
    /// </summary>
    public const ushort WARP_CHECK_MASK = 0x1000;

    /// <summary>
    /// Arrow rotation per path cell, keyed by getLocId(row, col). SetPathNavigate fills it and
    /// ClearAllPathNavigate empties it.
    /// </summary>
    public Dictionary<int, Quaternion> dicNavigateNode { get; private set; } = new Dictionary<int, Quaternion>();

    /// <summary>
    /// Arrow rotation for each step direction, keyed by dx * 100 + dy. A step of (1,0) gives key
    /// 100 and no rotation, (0,1) gives key 1 and 270 degrees, and (-1,0) gives key -100 and 180
    /// degrees; key 0 covers a zero step.
    /// </summary>
    Dictionary<int, Quaternion> dicPathNodeQuaternion = new Dictionary<int, Quaternion>()
    {
        { 0, Quaternion.identity },
        { 100, Quaternion.identity },
        { 99, Quaternion.Euler(0f, 0f, 45) },
        { -1, Quaternion.Euler(0f, 0f, 90) },
        { -101, Quaternion.Euler(0f, 0f, 135) },
        { -100, Quaternion.Euler(0f, 0f, 180) },
        { -99, Quaternion.Euler(0f, 0f, 225) },
        { 1, Quaternion.Euler(0f, 0f, 270) },
        { 101, Quaternion.Euler(0f, 0f, 315) },
    };
    public static int LastMapID = -1;
    [SerializeField] [ReadOnly] int m_CurrentFloor = -1;

    // key:(ver) value:(Yesne)
    public Dictionary<long, bool> currentMapVers = new Dictionary<long, bool>();
    /// <summary>
    /// Static flag read by FindPath, GeneralPath, DrawMapAtLocation, ReDrawMap and
    /// WaitForMapLoading; it is set outside this class.
    /// </summary>
    public static bool MapLoading = false;
    public event Action<MapPoint> OnMapLoaded;    // after a load, with the floor as mapIndex
    public int currentMapBGMID { get; private set; } = -1;    // 当前地图背景音乐
    public int currentWarpID { get; private set; } = -1;    // 当前传送点ID

    #endregion

    #region Environment Audio

    /// <summary>
    /// Five entries that pair by index with m_HsvShift.
    /// </summary>
    static Color[] m_EffectColors = new Color[]{
        new Color(0f, 1f, 0f, 1f),
        new Color(0f, 0.41960785f, 1f, 1f),
        new Color(1f, 1f, 1f, 1f),
        new Color(1f, 1f, 0f, 1f),
        new Color(1f, 1f, 1f, 1f)
    };

    static float[] m_HsvShift = new float[]{
        240f,
        50f,
        0f,
        276f,
        0f
    };

    /// <summary>
    /// -1 means no battle map effect is selected; HideBattleMapEffect and OnDestroy reset it to
    /// that value.
    /// </summary>
    static int m_LastMapEffectIndex = -1;

    public static bool IsShowBattleMapEffect = false;
    #endregion

    /// <summary>
    /// Never reassigned here. LoadFromFileAsync refills it in place, so the object returned by
    /// currentMapData stays the same across loads.
    /// </summary>
    MapData m_CurrentMapData = new MapData();
    /// <summary>
    /// All warp links read from config by LoadWarpFile; m_CurrentWarpInfos is the subset that
    /// starts on the current floor.
    /// </summary>
    List<MapWarpInfo> m_WarpInfos = new List<MapWarpInfo>();
    /// <summary>
    /// One ambient sound emitter per environment index, plus the cell it was last placed on in
    /// m_EnvLocDic. CheckPlayAudio fills both and CleanEnvAudio empties both together.
    /// </summary>
    Dictionary<int, Transform> m_EnvDic = new Dictionary<int, Transform>();
    Dictionary<int, Vector2Int> m_EnvLocDic = new Dictionary<int, Vector2Int>();

    [SerializeField] Vector2Int m_CurrentDrawLocation;

    // 点击地板的图片
    GameObject clickFlagTemplate;
    public GameObject clickFlagGameObject { get; private set; }
    public Transform clickFlagTransform { get; private set; }

    public RenderOcclusionShowEffect cursorOccEff;
    /// <summary>
    /// Cell of the last map click. Only SetClickFlagLocation changes it, so clicking the same cell
    /// twice in a row does not issue a second move.
    /// </summary>
    Vector2Int mClickFlagLocation = new Vector2Int();
    public Vector2Int clickFlagLocation => mClickFlagLocation;
    Vector2Int m_CursorLocation;

    /// <summary>
    /// 鼠标指针所在格子位置
    /// </summary>
    public Vector2Int cursorLocation
    {
        get { return m_CursorLocation; }

        set
        {
            // An unchanged cell returns early, so the marker moves only when the mouse crosses
            // into a new cell.
            if (m_CursorLocation == value)
            {
                return;
            }

            m_CursorLocation = value;

            // The hover cursor and the click marker share one transform, so hovering moves the
            // marker onto the hovered cell. While the camera blur is on, the marker is parked far
            // off-screen instead.
            if (clickFlagTransform != null)
            {
                if (MonoSingleton<CameraManager>.instance.IsBlurOpen)
                {
                    clickFlagTransform.position = new Vector3(-99999, -99999, -99999);
                }
                else
                {
                    clickFlagTransform.position = LocationToWorldPos(m_CursorLocation);
                }
            }
        }
    }

    /// <summary>
    /// 设置点击标记所在格子位置，位置未变化时返回false
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool SetClickFlagLocation(Vector2Int value)
    {
        // Returning false here lets Update skip moveCheck when the same cell is clicked again.
        if (mClickFlagLocation == value)
        {
            return false;
        }

        mClickFlagLocation = value;

        if (clickFlagTransform != null)
        {
            clickFlagTransform.position = LocationToWorldPos(mClickFlagLocation);
        }

        return true;
    }

    // 一些地图绘制用的临时变量
    FastAStar mAStar;
    PathFinder mPathFinder;

    public Vector2Int currentDrawLocation
    {
        get { return m_CurrentDrawLocation; }

        private set
        {
            m_CurrentDrawLocation = value;
            // Every draw location is clamped into the map bounds by ClampLocationByMapData.
            ClampLocationByMapData(ref m_CurrentDrawLocation);
        }
    }

    // 当前地图ID
    public int currentMapID { get; set; }

    public string currentFloorName { get; set; }

    public int currentFloor
    {
        get { return m_CurrentFloor; }
        set
        {
            if (m_CurrentFloor != value)
            {
                m_CurrentFloor = value;
            }
        }
    }

    /// <summary>
    /// 当前地图数据
    /// </summary>
    public MapData currentMapData
    {
        get { return m_CurrentMapData; }
    }

    /// <summary>
    /// A*寻径
    /// </summary>
    public FastAStar AStar
    {
        get { return mAStar; }
    }

    private Vector2 m_MouseWorldPos;
    [SerializeField] Transform BattleMapRoot;
    SpriteRenderer m_BattleMapBackRenderer;
    SpriteRenderer m_BattleMapRenderer;
    SpriteRenderer m_BattleAttr;
    List<MapWarpInfo> m_CurrentWarpInfos;
    bool m_CanTriggerEvent;
    Camera mSceneCamera;
    SpawnPool mapEntityPool;
    Transform poolTransform;

    const int MAP_TILE_GRID_X1_D30 = -30;
    const int MAP_TILE_GRID_Y1_D20 = -20;

    MEventHandle onPathNodeBeginHandle;
    /// <summary>
    /// Set by InitPlayerReference; Update returns immediately while it is false.
    /// </summary>
    private bool hasPlayerEntity;
    private int curMouseClickMoveRequestId;
    private SimpleAnimator m_BattleAttrAnimCom;
    private bool isDestroyed;


    //设置战斗等待模式 在战斗结束后行走
    //完成后为null
    private IDisposable m_SyncProcess;
    /// <summary>
    /// Walk request paused at an enemy cell. waitWindowMessage resumes or destroys it, or the next
    /// path node event destroys it.
    /// </summary>
    private WalkRequestInfo saveRequest;
    /// <summary>
    /// Cell of the enemy that paused the walk, checked again after the battle.
    /// </summary>
    private Vector2Int enemyNpcLocation;

    public bool backShining;
    int m_EventID;
    static Material m_CurMat;

    /// <summary>
    /// Unity 生命周期预加载
    /// </summary>
    public static void Preload()
    {
        // Must run before any tile sprite lookup, since mTileAtlas is static and stays null until
        // this runs.
        mTileAtlas = new TileSpriteAtlas();
    }

    /// <summary>
    /// 获取Tile精灵资源
    /// </summary>
    /// <param name="spriteID"></param>
    /// <returns></returns>
    public static Sprite GetTileSprite(uint spriteID)
    {
        // An unknown id falls back to sprite 999, so a missing tile still draws when that sprite
        // exists.
        Sprite sprite = mTileAtlas.GetTileSprite(spriteID);

        if (sprite == null)
        {
            sprite = mTileAtlas.GetTileSprite(999);
        }

        return sprite;
    }

    /// <summary>
    /// Gets the tile no tbl.
    /// </summary>
    /// <returns>The tile no tbl.</returns>
    /// <param name="num">Number.</param>
    public static uint GetTileNoTbl(ushort num)
    {
        // Numbers below 20000 map to themselves; larger ones are shifted by 200000, so 20005
        // becomes 220005. internalDraw and updateBuilding treat results of 999 or less as sound
        // markers rather than sprites.
        if (num < 20000)
        {
            return (uint)num;
        }

        return (uint)num + 200000;
    }

    void Start()
    {
        // Both pathfinders exist before any map load; FindPath and GeneralPath return null while
        // they are missing.
        mAStar = new FastAStar();
        mPathFinder = new PathFinder();
        string graphDataPath = String.Empty;
        graphDataPath = Path.Combine(GlobalDefine.MAP_PATH, "graph.dat");
        IsNpcLookFlag = false;
        mPathFinder.graphDataPath = graphDataPath;
        mapEntityPool = PoolManager.Pools["MapEntity"];
        poolTransform = mapEntityPool.transform;
        mSceneCamera = MonoSingleton<CameraManager>.instance.MainCamera;

        // 简单生成层级容器
        generateRenderLayer();
        // The layers must exist first, because resizeMapView spawns tile objects under mTileLayer
        // and measures the camera assigned just above.
        resizeMapView();
        // Uses BattleMapRoot from the inspector to build the three battle sprites, then hides the
        // root.
        GenerateBattleRenderers();


        //切换地图后重新加载文件 这个contricle还是必须的
        clickFlagTemplate = ResourceManager.Instance.LoadAsset("assets/res/prefabs/map/cursor.prefab", typeof(GameObject)) as GameObject;
        if (clickFlagTemplate != null)
        {
            clickFlagGameObject = Util.Clone(clickFlagTemplate, null);
            clickFlagTransform = clickFlagGameObject.transform;
            clickFlagTransform.localScale = Vector3.one;

            // Pulses between full and 0.7 scale every 0.3 seconds, forever. DestroyCursor kills
            // this tween.
            clickFlagTransform.DOScale(0.7f, 0.3f)
                .SetLoops(-1, LoopType.Yoyo);

            // Hidden until the first map click in Update, or a map load during battle, shows it.
            clickFlagTransform.gameObject.SetActive(false);

            cursorOccEff = RenderOcclusionShowEffect.Get(clickFlagTransform.gameObject);
            cursorOccEff.SetRenderState(MonoSingleton<CameraManager>.instance.MainCamera, CameraEvent.BeforeImageEffects, 1);
        }

        // 读取传送点文件
        LoadWarpFile();

        // If the player does not exist yet, InitPlayerReference must be called later, or Update
        // stays idle.
        if (Manager<PlayerManager>.Instance.playerEntity != null)
        {
            InitPlayerReference();
        }

        // Unsubscribed in OnDestroy.
        CameraManager.OnCameraSizeChanged += onCameraSizeChange;
    }


    /// <summary>
    /// 箭头行走需主动通知
    /// </summary>
    public void InitPlayerReference()
    {
        hasPlayerEntity = true;
        // The returned handle is destroyed in OnDestroy.
        onPathNodeBeginHandle = Manager<PlayerManager>.Instance.walkSystem.OnPathNodeBegin.Add(onPlayerBeginMoveNode);
    }

    void onPlayerBeginMoveNode(int requestId, int pathNodeIndex, Vector2Int targetLocation)
    {
        // Each new path node cancels any pending enemy wait and drops the walk request saved for
        // it, so only the latest encounter can resume a walk.
        if (m_SyncProcess != null)
        {
            m_SyncProcess.Dispose();
            m_SyncProcess = null;
        }


        if (saveRequest.isValid)
        {
            saveRequest.Destroy();
        }
        // The walk pauses only for cells whose event type is Enemy, and only when a visible
        // character stands on that exact cell.
        if (GetNpcType(targetLocation) == MapNpcType.Enemy)
        {
            CharacterData data = EntityDataHolder.Find(
                (CharacterData charData) => { return charData.x == targetLocation.x && charData.y == targetLocation.y; });

            if (data.IsValid() && !data.IsHide())
            {
                enemyNpcLocation = targetLocation;
                // The current walk is saved and halted so waitWindowMessage can resume it later.
                // The wait below swallows its errors, and its subscription ends with the player
                // object.
                saveRequest = Manager<PlayerManager>.Instance.walkSystem.SaveAndStopCurRequest();
                NPCEntity.SendNPCMessage(data.objindex);
                Manager<PlayerManager>.Instance.playerEntity.LookAtLocation(targetLocation);

                //等待窗口点击选项
                m_SyncProcess = Observable
                    .FromCoroutine(waitWindowMessage)
                    .DoOnError(ex => { })
                    .Subscribe()
                    .AddTo(Manager<PlayerManager>.Instance.playerEntity.gameObject);
            }
        }
    }

    IEnumerator waitWindowMessage()
    {
        // Waits for whichever comes first: the message window finishing initialization, or a
        // battle starting.
        UI_WindowsMessage panel = UIManager.GetUIPanel<UI_WindowsMessage>();
        bool haveUI = false;
        yield return new WaitUntil(() =>
        {
            if (panel.eUIState == EUIState.InitFinished)
            {
                haveUI = true;
                return true;
            }
            else if (BattleDataHolder.IsInBattle)
            {
                haveUI = false;
                return true;
            }
            else
            {
                return false;
            }
        });
        // When a dialog appeared, the walk can resume only after a Yes answer followed by a
        // battle. Any other answer ends the wait and leaves saveRequest for the next path node
        // event to destroy.
        if (haveUI)
        {
            yield return new WaitUntil(() => panel.eUIState != EUIState.InitFinished);
            if (Manager<NpcManager>.Instance.LastSelect != WindowButtonType.Yes)
            {
                m_SyncProcess?.Dispose();
                m_SyncProcess = null;
                yield break;
            }
            yield return new WaitUntil(() => BattleDataHolder.IsInBattle);

        }

        // Waits for the battle to end, then one more second, before checking the enemy.
        yield return new WaitUntil(() => !BattleDataHolder.IsInBattle);
        yield return new WaitForSeconds(1);

        // The walk resumes only if the character on the enemy cell is now hidden and the saved
        // request is still valid; otherwise the saved request is released.
        if (EntityDataHolder.Find((CharacterData data) => { return data.x == enemyNpcLocation.x && data.y == enemyNpcLocation.y; })
         .IsHide() && saveRequest.isValid)
        {
            Manager<PlayerManager>.Instance.walkSystem.MoveTo(saveRequest);
        }
        else
        {
            saveRequest.Destroy();
        }
        m_SyncProcess?.Dispose();
        m_SyncProcess = null;
    }

    public IDisposable FindPath(Vector2Int startLocation, Vector2Int endLocation, Action<List<Vector2Int>> onFindCallBack)
    {
        // 还在加载地图中
        if (MapLoading || onFindCallBack == null || mAStar == null)
        {
            return null;
        }

        // The A* search runs through Observable.Start off the main thread, and the path is
        // delivered back on the main thread. Disposing the returned handle before then drops the
        // callback. Null is returned, and the callback never runs, while a map is loading, when
        // the callback is null, or before A* is created.
        return Observable.Start(() =>
            {
                return mAStar.FindPath(startLocation.x, startLocation.y, endLocation.x, endLocation.y).path;
            })
            .ObserveOnMainThread()
            .Subscribe(pathResult =>
            {
                onFindCallBack.Invoke(pathResult);
            });
    }

    /// <summary>
    /// 自寻径
    /// </summary>
    /// <param name="beginPoint"></param>
    /// <param name="endPoint"></param>
    /// <param name="onFindCallBack"></param>
    /// <returns></returns>
    public IDisposable GeneralPath(MapPoint beginPoint, MapPoint endPoint, Action<List<MapPoint>> onFindCallBack)
    {
        // Same guards as FindPath; null means no search was started.
        if (MapLoading || onFindCallBack == null || mPathFinder == null)
        {
            return null;
        }

        // A failed search calls back with no route.
        return Observable.Start(() => mPathFinder.GeneratePath(beginPoint, endPoint))
        .ObserveOnMainThread()
        .Subscribe(path => onFindCallBack.Invoke(path), (ex) => onFindCallBack.Invoke(new List<MapPoint>()));
    }

    public void DrawMapAtLocation(Vector2Int location, bool canTriggerEvent = true)
    {
        if (MapLoading || isDestroyed)
        {
            return;
        }

        // Stored for CheckAutoSendEvent, which runs at the end of internalDraw for the new center
        // cell.
        m_CanTriggerEvent = canTriggerEvent;
        // The setter clamps into the map, so (120, -3) on a 100 by 80 map becomes (99, 0).
        // internalDraw then does nothing if that clamped cell is already the center.
        currentDrawLocation = location;
        internalDraw(currentDrawLocation);
    }

    public void ReDrawMap()
    {
        if (MapLoading || isDestroyed)
        {
            return;
        }

        // Redraws without firing the center cell's event. The invalid center forces internalDraw
        // to rebuild even though the location is unchanged.
        m_CanTriggerEvent = false;
        curMapCenterLoc = invalidLocation;
        internalDraw(currentDrawLocation);
    }

    /// <summary>
    /// 从配置表读取传送点
    /// </summary>
    void LoadWarpFile()
    {
        // Rebuilt from scratch so repeated calls do not duplicate links; config coordinates are
        // cast to ushort.
        m_WarpInfos.Clear();

        List<cfg.Map.WarpConfig> warpConfigs = Manager<cfg.ConfigManager>.Instance.GetTbWarpConfig().DataList;
        for (int i = 0; i < warpConfigs.Count; i++)
        {
            MapWarpInfo info = new MapWarpInfo();
            info.from = new MapPoint() { mapIndex = (ushort)warpConfigs[i].FromMapId, x = (ushort)warpConfigs[i].FromX, y = (ushort)warpConfigs[i].FromY };
            info.to = new MapPoint() { mapIndex = (ushort)warpConfigs[i].ToMapId, x = (ushort)warpConfigs[i].ToX, y = (ushort)warpConfigs[i].ToY };
            m_WarpInfos.Add(info);
        }
    }
    public IEnumerator WaitForMapLoading()
    {
        // Yields each frame until the static MapLoading flag clears.
        yield return new WaitWhile(() => MapLoading);
    }
    /// <summary>
    /// MapID填0时服务器方按照navid加载地图
    /// </summary>
    /// <param name="mapid"></param> 
    public void LoadMapByFloor(int mapid, int floor, string fileName, long ver, Action<bool> callback = null)
    {
        // The marker and path arrows are hidden on every call, including the early return below.
        clickFlagTransform?.gameObject.SetActive(false);
        SetPathNavigate(null);

        // Only a repeat of the same floor with map id 0 skips the reload; any other map id always
        // reloads.
        if (currentMapID == mapid && currentFloor == floor && mapid == 0)
        {
            if (BattleDataHolder.IsInBattle)
            {
                clickFlagTransform?.gameObject.SetActive(true);
            }

            callback?.Invoke(true);
            return;
        }

        // Visible tiles and buildings are reset, and their center invalidated, before the async
        // load starts, so nothing of the old map is drawn over the new data.
        cleanMapState();
        CleanEnvAudio(); // 清除缓存内容

        // 是否是新数据地图
        bool isNewVer = false;
        //新数据，因为用的是服务器给的版本号做地图更新判断，而服务器现在是没有地图数据的，所以可以给个新数值就每次都验证
        if (mapid != 0 && !currentMapVers.ContainsKey(ver))
        {
            // The first load of a given version asks LoadFromFileAsync to treat the data as new;
            // later loads of the same version pass false. Map id 0 never counts as new.
            isNewVer = true;
            currentMapVers.Add(ver, true);
        }

        // 加载对应地图
        m_CurrentMapData.LoadFromFileAsync(mapid, floor, isNewVer, fileName, result =>
        {
            // On failure, currentMapID and currentFloor keep their previous values.
            if (!result)
            {
                callback?.Invoke(false);
                return;
            }

            currentMapID = mapid;
            currentFloor = floor;

            // 设置当前传送触发点
            if (mapid == 0)
            {
                // Only for map id 0, warp links are filtered by floor number. Each source cell
                // inside the map gets the warp bit in its event word, which IsWarpPoint reads.
                m_CurrentWarpInfos = m_WarpInfos.FindAll(warpInfo => warpInfo.from.mapIndex == floor);
                for (int i = 0; i < m_CurrentWarpInfos.Count; i++)
                {
                    MapWarpInfo info = m_CurrentWarpInfos[i];
                    if (info.from.x >= 0 && info.from.x < m_CurrentMapData.width &&
                        info.from.y >= 0 && info.from.y < m_CurrentMapData.height)
                    {
                        ref ushort ev = ref m_CurrentMapData.eventData[info.from.x, info.from.y];
                        ev |= WARP_CHECK_MASK;
                    }
                }
            }

            m_CurrentMapData.LoadFullWalkableData();

            // 计算完可行地图之后重新计算寻径
            mAStar.InitializePathfinder(m_CurrentMapData.width, m_CurrentMapData.height, m_CurrentMapData.hitData);
            // Forces the next DrawMapAtLocation to redraw, even if the player's cell equals the
            // old center.
            curMapCenterLoc = invalidLocation;

            OnMapLoaded?.Invoke(new MapPoint((ushort)floor, 0, 0));
            callback?.Invoke(true);

            if (BattleDataHolder.IsInBattle)
            {
                clickFlagTransform?.gameObject.SetActive(true);
            }
        }, ver);
    }

    /// <summary>
    /// 寻路找到最近可走格子
    /// </summary>
    /// <returns></returns>
    public Vector2Int ClampTargetPosition()
    {
        Vector2Int targetPos = clickFlagLocation;
        Vector2Int playerLoc = PlayerDataHolder.location;
        if (playerLoc == targetPos)
        {
            return targetPos;
        }

        // When a non-vendor NPC stands on an in-map, non-warp target, the target moves one step
        // along the offset toward the player before the walkability check.
        if (targetPos.x >= 0 && targetPos.x < currentMapData.width
            && targetPos.y >= 0 && targetPos.y < currentMapData.height
            && !IsWarpPoint(targetPos))
        {
            NPCEntity npc = (NPCEntity)EntityContainer.Find<EntityBase>(t => t.location == targetPos && t is NPCEntity);
            if (npc != null)
            {
                if (npc.data.charEntityType != CharacterEntityType.Vender)
                {
                    Vector2Int posOffset = playerLoc - targetPos;
                    targetPos += posOffset.DiamondVector2IntToDirection().GetFront();
                }
            }
        }

        // Keeps stepping along the offset toward the player until the cell is walkable or is the
        // player's own cell. Cells outside the map are never walkable, so a click past the edge is
        // pulled back inside.
        while (!IsWalkable(targetPos))
        {
            Vector2Int posOffset = playerLoc - targetPos;
            targetPos += posOffset.DiamondVector2IntToDirection().GetFront();

            if (playerLoc == targetPos)
            {
                break;
            }
        }

        return targetPos;
    }

    public void PlayBGM(int bgm)
    {
        // Playing is skipped when the id is already current, so repeated music markers do not
        // restart the track.
        if (currentMapBGMID != bgm)
        {
            Singleton<AudioUtil>.Instance.PlayBGM(bgm, false, true, 0.25f);

            currentMapBGMID = bgm;
        }
    }

    /// <summary>
    /// 战斗结束
    /// </summary>
    public void ClearBattleMap()
    {
        // Restores the field map after a battle. The redraw runs while this object is still
        // inactive; then the map is shown, the battle root hidden and the camera moved back to the
        // player.
        MonoSingleton<CameraManager>.instance.SetPostEffectEnabeld(true);
        ReDrawMap();
        gameObject.SetActive(true);
        BattleMapRoot.gameObject.SetActive(false);
        MonoSingleton<CameraManager>.instance.SetCameraPos(Manager<PlayerManager>.Instance.playerEntity.transform.position);
    }

    /// <summary>
    /// 是否为走动点
    /// </summary>
    /// <param name="location"></param>
    /// <returns></returns>
    public bool IsWalkable(Vector2Int location)
    {
        return IsWalkable(location.x, location.y);
    }

    /// <summary>
    /// 是否为走动点
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public bool IsWalkable(int x, int y)
    {
        try
        {
            // Out-of-range cells return false here, and any exception from the lookup also returns
            // false through the catch.
            if (x < 0 || x >= m_CurrentMapData.width || y < 0 || y >= m_CurrentMapData.height)
            {
                return false;
            }

            // Only E_Fly cells count as walkable. RefreshNode uses E_Fly and E_No to match.
            return m_CurrentMapData.hitData[x, y] == (int)MapHit.E_Fly;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// 是传送点
    /// </summary>
    /// <param name="location"></param>
    /// <returns></returns>
    public bool IsWarpPoint(Vector2Int location)
    {
        return IsWarpPoint(location.x, location.y);
    }

    /// <summary>
    /// 是传送点
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public bool IsWarpPoint(int x, int y)
    {
        // Compares only the upper bounds before indexing. The result is true when LoadMapByFloor
        // set bit 0x1000 on this cell.
        return m_CurrentMapData.width > x && m_CurrentMapData.height > y && (m_CurrentMapData.eventData[x, y] & WARP_CHECK_MASK) != 0;
    }
    public MapNpcType GetNpcType(Vector2Int location)
    {
        // Enemy events map to Enemy, NPC events to Talk, and everything else to None.
        MapEventType eventType = GetMapEvent(location);
        if (eventType == MapEventType.Enemy)
            return MapNpcType.Enemy;
        if (eventType == MapEventType.NPC)
            return MapNpcType.Talk;
        return MapNpcType.None;
    }
    public MapEventType GetMapEvent(Vector2Int location)
    {
        // Cells beyond the width or height read as no event; otherwise the warp bit is masked off
        // and the low 12 bits give the type.
        return location.x >= m_CurrentMapData.width || location.y >= m_CurrentMapData.height
         ? MapEventType.None
         : (MapEventType)(m_CurrentMapData.eventData[location.x, location.y] & 0x0FFF);
    }

    /// <summary>
    /// 设置传送点可走或不可走
    /// </summary>
    /// <param name="walkable"></param>
    public void SetCurrentWarpPointsWalkable(bool walkable)
    {
        // Null until a floor with map id 0 has been loaded.
        if (m_CurrentWarpInfos == null)
        {
            return;
        }

        for (int i = 0; i < m_CurrentWarpInfos.Count; i++)
        {
            MapWarpInfo info = m_CurrentWarpInfos[i];
            Vector2Int pos = new Vector2Int(info.from.x, info.from.y);

            if (pos.x < m_CurrentMapData.size.x)
            {
                if (pos.y < m_CurrentMapData.size.y)
                {
                    // Changes only the A* node of each warp source cell: E_Fly when walkable, E_No
                    // when blocked.
                    mAStar.RefreshNode(pos, (byte)(walkable ? MapHit.E_Fly : MapHit.E_No));
                }
            }
        }
    }

    /// <summary>
    /// 设置目标点是否可走
    /// </summary>
    /// <param name="location"></param>
    /// <param name="walkable"></param>
    public void SetTargetPointWalkable(Vector2Int location, bool walkable)
    {
        // Updates only the A* grid, with no bounds check here.
        mAStar.RefreshNode(location, (byte)(walkable ? MapHit.E_Fly : MapHit.E_No));
    }

    /// <summary>
    /// 发送跳转事件
    /// </summary>
    public void SendEventAtLocation(Vector2Int location)
    {
        // Reads the type with the warp bit masked off, as GetMapEvent does, but without its bounds
        // check.
        MapEventType eventType = (MapEventType)(m_CurrentMapData.eventData[location.x, location.y] & 0x0FFF);

        SendEventAtLocation(location, eventType);
    }

    public void SendEventAtLocation(Vector2Int location, MapEventType eventType)
    {
        int x = location.x;
        int y = location.y;

        if (eventType == MapEventType.None)
        {
            return;
        }

        bool passEvent = false;

        // Plain warps, house and object warps, and RoomIn always fire. Timed warps fire only when
        // TimeManager.getNRTime returns the matching section; the noon warp accepts both MidDay
        // and Noon.
        switch (eventType)
        {
            case MapEventType.Warp:
            case MapEventType.WarpHouse:
            case MapEventType.WarpObject:
            case MapEventType.RoomIn:
                passEvent = true;
                break;
            case MapEventType.WarpMorning:
                passEvent = TimeSection.Morning == TimeManager.getNRTime();
                break;
            case MapEventType.WarpNoon:
                {
                    TimeSection tmpTime = TimeManager.getNRTime();
                    passEvent = tmpTime == TimeSection.MidDay || tmpTime == TimeSection.Noon;
                }
                break;
            case MapEventType.WarpNight:
                passEvent = TimeSection.Night == TimeManager.getNRTime();
                break;
        }

        if (passEvent)
        {
            // Each sent event gets the next number from m_EventID, starting at 0, and
            // currentWarpID keeps the number of the last one sent.
            currentWarpID = m_EventID;
            Manager<RoleManager>.Instance.SendMapEvent(eventType, m_EventID, x, y);
            m_EventID++;
        }
    }

    /// <summary>
    /// 检测地图是否与服务器一致
    /// </summary>
    /// <param name="infoBuf"></param>
    /// <returns></returns>
    public bool mapCheckSum(int id, int floor, int x1, int y1, int x2, int y2, int tileSum, int partsSum, int eventSum)
    {
        // 取得地图资料
        m_CurrentMapData.ReadAreaData(x1, y1, x2, y2);

        // TileMap 校验
        byte[] buf = new byte[m_CurrentMapData.checktiles.Length * 2];
        // ReadAreaData fills checktiles, checkobjs and checkevents for the rectangle. Each array
        // is copied as raw bytes and hashed with CRC16 T10-DIF. The buffer holds twice
        // checktiles.Length bytes and is reused, so the other two arrays are copied for that same
        // byte count.
        Buffer.BlockCopy(m_CurrentMapData.checktiles, 0, buf, 0, buf.Length);
        int tileCrc = ConvertUtils.CRC16_T10DIF.Compute(buf);

        // parts 校验
        Buffer.BlockCopy(m_CurrentMapData.checkobjs, 0, buf, 0, buf.Length);
        int partsCrc = ConvertUtils.CRC16_T10DIF.Compute(buf);

        // event 校验
        Buffer.BlockCopy(m_CurrentMapData.checkevents, 0, buf, 0, buf.Length);
        int eventCrc = ConvertUtils.CRC16_T10DIF.Compute(buf);

        // All three sums must match the server values; id and floor take no part in the
        // comparison.
        if (tileSum == tileCrc && partsSum == partsCrc && eventSum == eventCrc)
        {
            return true;
        }

        return false;
    }

    void GenerateBattleRenderers()
    {
        // Three tiled sprites share the Tile sorting layer: the screen-capture backdrop at order
        // 0, the battle background at 1 and the attribute animation at 2.
        GameObject go = new GameObject("BattleMapBack");
        m_BattleMapBackRenderer = go.AddComponent<SpriteRenderer>();
        m_BattleMapBackRenderer.sortingLayerName = "Tile";
        m_BattleMapBackRenderer.sortingOrder = 0;
        m_BattleMapBackRenderer.drawMode = SpriteDrawMode.Tiled;
        go.transform.parent = BattleMapRoot;
        // The backdrop sits one unit further along z than the other two sprites.
        go.transform.localPosition = Vector3.forward;

        go = new GameObject("BattleMapRenderer");
        m_BattleMapRenderer = go.AddComponent<SpriteRenderer>();
        m_BattleMapRenderer.sortingLayerName = "Tile";
        m_BattleMapRenderer.sortingOrder = 1;
        m_BattleMapRenderer.drawMode = SpriteDrawMode.Tiled;
        go.transform.parent = BattleMapRoot;


        go = new GameObject("BattleAttr");
        m_BattleAttr = go.AddComponent<SpriteRenderer>();
        m_BattleAttr.sortingLayerName = "Tile";
        m_BattleAttr.sortingOrder = 2;
        m_BattleAttr.drawMode = SpriteDrawMode.Tiled;

        // Drives the attribute sprite; SetBattleAttr chooses its animation.
        m_BattleAttrAnimCom = go.AddComponent<SimpleAnimator>();

        go.SetActive(false);
        go.transform.parent = BattleMapRoot;

        // Kept hidden until LoadBattleMapByIndex shows it.
        BattleMapRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// 背景颜色闪烁
    /// </summary>
    /// <param name="color"></param>
    /// <param name="duration"></param>
    public void ShineBack(Color color, float duration)
    {
        // Tweens to the color over duration, then back to white over the same duration, so one
        // flash lasts twice duration.
        Tweener tw = m_BattleMapBackRenderer
            .DOColor(color, duration)
            .SetLoops(1, LoopType.Incremental);

        tw.OnComplete(() =>
            {
                tw.Kill(false);
                m_BattleMapBackRenderer.DOColor(Color.white, duration)
                    .SetLoops(1, LoopType.Incremental)
                    .SetAutoKill();
            });
    }

    /// <summary>
    /// 跳转战斗地图
    /// </summary>
    /// <param name="index"></param>
    public void LoadBattleMapByIndex(int index)
    {
        // Deactivating this object stops Update, so map clicks are ignored until ClearBattleMap
        // reactivates it.
        ClearAllPathNavigate();
        CleanEnvAudio();
        gameObject.SetActive(false);

        // The previous battle's backdrop and background are released before new ones are made.
        if (m_BattleMapBackRenderer.sprite != null)
        {
            Destroy(m_BattleMapBackRenderer.sprite);
        }
        if (m_BattleMapRenderer.sprite != null)
        {
            ResourceManager.Instance.DisposeAsset(m_BattleMapRenderer.sprite);
        }

        // The backdrop is built from ScreenTransitionPanel.captureTextureWhite with a centered
        // pivot at 100 pixels per unit, then fitted to the camera.
        Sprite screenSprite = Sprite.Create(
            ScreenTransitionPanel.captureTextureWhite,
            new Rect(0, 0, ScreenTransitionPanel.captureTextureWhite.width, ScreenTransitionPanel.captureTextureWhite.height),
            Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect, Vector4.zero, false);

        m_BattleMapBackRenderer.sprite = screenSprite;
        m_BattleMapBackRenderer.AdaptSpriteRender(mSceneCamera);
        // The background is loaded by battle index, with a fixed fallback asset when that index
        // has none.
        Sprite tempSprite = ResourceManager.Instance.LoadAsset(string.Format("assets/res/art/ui/spritebg/map/{0}.png", index), typeof(Sprite)) as Sprite;
        if (tempSprite == null)
        {
            tempSprite = ResourceManager.Instance.LoadAsset("assets/res/art/ui/spritebg/map/22135.png", typeof(Sprite)) as Sprite;
        }

        m_BattleMapRenderer.sprite = tempSprite;
        m_BattleMapRenderer.AdaptSpriteRender(mSceneCamera);

        BattleMapRoot.gameObject.SetActive(true);

        // Any attribute animation from a previous battle stays hidden until SetBattleAttr shows
        // it.
        SetBattleAttrVisible(false);

        MonoSingleton<CameraManager>.instance.SetBattleCamera();
    }


    public void SetBattleAttr(uint attrNo)
    {
        // A new animation id clears the sprite and restarts from the first animation; the same id
        // only shows the attribute again.
        if (m_BattleAttrAnimCom.curAnimId != attrNo)
        {
            SetBattleAttrVisible(false);
            m_BattleAttr.sprite = null;

            m_BattleAttrAnimCom.SetAnim(attrNo);
            m_BattleAttrAnimCom.PlayFirstAnim(true);

            SetBattleAttrVisible(true);
        }
        else
        {
            SetBattleAttrVisible(true);
        }
    }

    public void SetBattleAttrVisible(bool show)
    {
        m_BattleAttr.gameObject.SetActive(show);
    }

    void ClampLocationByMapData(ref Vector2Int location)
    {
        // Keeps each coordinate between 0 and the map size minus one.
        location.Clamp(Vector2Int.zero, m_CurrentMapData.size - Vector2Int.one);
    }

    void Update()
    {
        if (!hasPlayerEntity)
        {
            return;
        }

        // 鼠标点击地图移动
        if (Input.GetMouseButtonDown(0))
        {
            // A new left press resets the long-press state. The press only counts when it is not
            // over UI and no NPC look is active.
            isMapDown = false;
            isKeepingMoving = false;
            mouseDownTime = 0;

            if (!UIManager.IsClickUI() && !IsNpcLookFlag)
            {
                isMapDown = true;
                m_MouseWorldPos = mSceneCamera.ScreenToWorldPoint(Input.mousePosition);

                // The marker is shown and a walk issued only when the clicked cell differs from
                // the previous click.
                if (SetClickFlagLocation(WorldPosToLocation(m_MouseWorldPos, false)))
                {
                    clickFlagGameObject.SetActive(true);
                    moveCheck();
                }
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Releasing stops the hold timer; isKeepingMoving itself is cleared on the next left
            // press.
            isMapDown = false;
        }
        else if (Input.GetMouseButtonDown(1) && !Manager<PlayerManager>.Instance.playerEntity.walkSys.IsMoving && !UIManager.IsClickUI() && !BattleDataHolder.IsInBattle)
        {
            // A right click turns the idle player toward the hovered cell, outside battle only.
            Manager<PlayerManager>.Instance.playerEntity.LookAtLocation(cursorLocation);
        }

        m_MouseWorldPos = mSceneCamera.ScreenToWorldPoint(Input.mousePosition);

        // Updated every frame, which also moves the shared marker onto the hovered cell.
        cursorLocation = WorldPosToLocation(m_MouseWorldPos, false);

        if (isMapDown && !isKeepingMoving)
        {
            mouseDownTime += Timer.deltaTime;

            // Holding for more than one second switches to follow mode: the marker hides, and each
            // new cell under the mouse issues another walk.
            if (mouseDownTime > 1)
            {
                isKeepingMoving = true;
                clickFlagGameObject.SetActive(false);
            }
        }

        if (isKeepingMoving)
        {
            m_MouseWorldPos = mSceneCamera.ScreenToWorldPoint(Input.mousePosition);

            if (SetClickFlagLocation(WorldPosToLocation(m_MouseWorldPos, false)))
            {
                moveCheck();
            }
        }
    }

    bool isMapDown;
    bool isKeepingMoving;

    float mouseDownTime = 0;

    void moveCheck()
    {
        CharacterEntity player = Manager<PlayerManager>.Instance.playerEntity;
        if (player == null)
            return;

        // The clicked cell is first adjusted to a reachable one. If that ends on the player's
        // cell, the player only turns toward the click.
        Vector2Int targetPosition = ClampTargetPosition();

        if (targetPosition != player.location)
        {
            NPCEntity.checkNpcDown(MonoSingleton<MapManager>.instance.clickFlagLocation);
            curMouseClickMoveRequestId = player.MoveTo(targetPosition, onReachResult);
        }
        else
        {
            player.LookAtLocation(MonoSingleton<MapManager>.instance.clickFlagLocation);
        }
    }

    void onReachResult(bool isReached, EWalkError errorCode)
    {
     
    }
    void CheckPlayAudio(uint mapID, int x, int y)
    {
        // Ids 250 to 299 are ambient sound markers and ids 200 to 249 are music markers;
        // internalDraw and updateBuilding send only ids of 999 or less here.
        if (250 <= mapID && mapID <= 299)       // 指定环境音
        {
            // The index is the id minus 249, so 250 gives 1 and 299 gives 50.
            int index = GetEnvID(mapID);
            if (index != -1)
            {
                if (m_EnvDic.ContainsKey(index))
                {
                    Vector2Int newLocation = new Vector2Int(x, y);
                    Vector2Int oldLocation = m_EnvLocDic[index];

                    // With several markers of the same index, the emitter stays at the one nearest
                    // the draw center by squared distance. Example: center (10,10) and emitter at
                    // (14,10) give 16; a marker at (12,11) gives 5, so the emitter moves there.
                    int oldProximity = (m_CurrentDrawLocation - oldLocation).sqrMagnitude;
                    if ((m_CurrentDrawLocation - newLocation).sqrMagnitude < oldProximity)
                    {
                        Transform tf = m_EnvDic[index];
                        if (tf != null)
                        {
                            tf.position = LocationToWorldPosWithDepth(newLocation);
                            m_EnvLocDic[index] = newLocation;
                        }
                    }
                }
                else
                {
                    Vector2Int location = new Vector2Int(x, y);
                    // The first marker of this index starts an emitter at that cell's
                    // depth-adjusted position.
                    Transform tf = Singleton<AudioUtil>.Instance.PlayEnv(index, LocationToWorldPosWithDepth(location));
                    m_EnvDic[index] = tf;
                    m_EnvLocDic[index] = location;
                }
            }
        }
        else if (200 <= mapID && mapID <= 249)  // 指定背景音乐
        {
            // Ids without a case in GetBGMID get music 0.
            int bgm = GetBGMID(mapID);
            PlayBGM(bgm);
        }
    }

    public void DestroyCursor()
    {
        if (clickFlagTransform != null)
        {
            if (cursorOccEff != null)
            {
                Destroy(cursorOccEff);
                cursorOccEff = null;
            }

            // Kills the scale tween before destroying the clone; the loaded template is then
            // released through ResourceManager.
            clickFlagTransform.DOKill();
            clickFlagTransform = null;
            Destroy(clickFlagGameObject);
            clickFlagGameObject = null;
        }

        if (clickFlagTemplate != null)
        {
            ResourceManager.Instance.DisposeAsset(clickFlagTemplate);
            clickFlagTemplate = null;
        }
    }

    void OnDestroy()
    {
        // Prevents the cleanup from running twice. The flag also makes later draw and navigation
        // calls return early.
        if (isDestroyed)
        {
            return;
        }

        isDestroyed = true;
        CameraManager.OnCameraSizeChanged -= onCameraSizeChange;
        // 清理战斗地图特效
        m_LastMapEffectIndex = -1;

        // Stops onPlayerBeginMoveNode from receiving further path node events.
        onPathNodeBeginHandle?.Destroy();
        onPathNodeBeginHandle = null;
        this.IsNpcLookFlag = false;

        // Returns pooled tiles and buildings, but only if Start has run.
        onMapRenderDestroy();
    }

    int GetBGMID(uint mapID)
    {
        // Ids with no case below, including 244 to 249 that CheckPlayAudio can pass, keep 0; id
        // 218 gives -2.
        int bgm = 0;
        switch (mapID)
        {
            case 200: { bgm = 0; break; }      // 北京-NW
            case 201: { bgm = 1; break; }      // 北京-NO
            case 202: { bgm = 2; break; }      // 北京-WA
            case 203: { bgm = 3; break; }      // 北京-WO
            case 204: { bgm = 4; break; }      // 容器仓库
            case 205: { bgm = 13; break; }     // 船仓库2
            case 206: { bgm = 14; break; }     // 赛车
            case 207: { bgm = 15; break; }     // 船仓库1
            case 208: { bgm = 16; break; }     // 办公室
            case 209: { bgm = 5; break; }      // 洞穴
            case 210: { bgm = 6; break; }      // 冰穴
            case 211: { bgm = 7; break; }      // 航海洞穴
            case 212: { bgm = 8; break; }      // 未来洞穴
            case 213: { bgm = 9; break; }      // 隧道
            case 214: { bgm = 10; break; }     // 试炼洞窟
            case 215: { bgm = 11; break; }     // 火山地窖
            case 216: { bgm = 12; break; }     // 古墓
            case 217: { bgm = 17; break; }     // 航海地图
            case 218: { bgm = -2; break; }      // 出海上船
            case 219: { bgm = 18; break; }      // 罗兰赛城
            case 220: { bgm = 19; break; }      // 尖帽台
            case 221: { bgm = 20; break; }      // 基多
            case 222: { bgm = 21; break; }      // 卡洛斯
            case 223: { bgm = 22; break; }      // 布鲁吉斯
            case 224: { bgm = 23; break; }      // 名门城
            case 225: { bgm = 24; break; }      // Z大陆
            case 226: { bgm = 25; break; }      // 黑部族主城
            case 227: { bgm = 26; break; }      // 修明森林
            case 228: { bgm = 27; break; }      // 龙涎森林
            case 229: { bgm = 28; break; }      // 灭海城
            case 230: { bgm = 29; break; }      // 鲁伯城
            case 231: { bgm = 30; break; }      // 宝瓶城
            case 232: { bgm = 31; break; }      // 史班顿
            case 233: { bgm = 32; break; }      // 未来都市
            case 234: { bgm = 33; break; }      // 黑部族
            case 235: { bgm = 34; break; }      // 未来城
            case 236: { bgm = 35; break; }      // 沙城
            case 237: { bgm = 36; break; }      // 藏身公园
            case 238: { bgm = 37; break; }      // 记忆圣殿
            case 239: { bgm = 38; break; }      // 赛村
            case 240: { bgm = 39; break; }      // 奇利村
            case 241: { bgm = 40; break; }      // 拉鲁
            case 242: { bgm = 41; break; }      // 纳斯
            case 243: { bgm = 42; break; }      // 派拉斯
        }

        return bgm;
    }

    int GetEnvID(uint mapID)
    {
        // 250 maps to 1 and 299 to 50.
        int audioIndex = (int)mapID - 250 + 1;
        return audioIndex;
    }

    void CleanEnvAudio()
    {
        // Returns every emitter to AudioManager. Called before each map load and each battle.
        foreach (var env in m_EnvDic.Values)
        {
            AudioManager.DespawnEnv(env);
        }

        m_EnvDic.Clear();
        m_EnvLocDic.Clear();
    }

    void CheckAutoSendEvent(Vector2Int location)
    {
        // Off after ReDrawMap and after DrawMapAtLocation with canTriggerEvent set to false.
        if (!m_CanTriggerEvent)
        {
            return;
        }

        SendEventAtLocation(location);
    }

    #region 渲染层级

    /// <summary>
    /// 世界坐标到地图格子坐标
    /// </summary>
    /// <param name="worldPos"></param>
    /// <returns></returns>
    public static Vector2Int WorldPosToLocation(Vector2 worldPos, bool boundCheck = true)
    {
        Vector2Int coord = Vector2Int.zero;
        // Inverts LocationToWorldPos: world x is divided by the tile width 1.0 and world y by the
        // tile height 0.75, then the sum and difference are rounded to the nearest cell. Example:
        // (2, 0.75) gives x 2 and y 1, so cell (3, 1).
        float x = worldPos.x / TILE_WITDH;
        float y = worldPos.y / TILE_HEIGHT;
        coord.x = Mathf.RoundToInt(x + y);
        coord.y = Mathf.RoundToInt(x - y);

        // With boundCheck on, only negative results are clamped to zero; the upper edge is not
        // checked.
        if (boundCheck)
        {
            if (coord.x < 0)
            {
                coord.x = 0;
            }

            if (coord.y < 0)
            {
                coord.y = 0;
            }
        }

        return coord;
    }

    /// <summary>
    /// Location转世界坐标
    /// </summary>
    /// <param name="location"></param>
    /// <returns></returns>
    public static Vector2 LocationToWorldPos(Vector2Int location)
    {
        Vector2 pos = Vector2.zero;
        // Diamond projection: x + y moves right and x - y moves up. Cell (3, 1) gives (4 * 0.5, 2
        // * 0.375) = (2, 0.75).
        pos.x = (location.x + location.y) * HALF_TILE_WIDTH;
        pos.y = (location.x - location.y) * HALF_TILE_HEIGHT;
        return pos;
    }

    /// <summary>
    /// Location转世界坐标
    /// </summary>
    /// <param name="location"></param>
    /// <returns></returns>
    public static Vector2 LocationToWorldPos(int x, int y)
    {
        Vector2 pos = Vector2.zero;
        pos.x = (x + y) * HALF_TILE_WIDTH;
        pos.y = (x - y) * HALF_TILE_HEIGHT;
        return pos;
    }

    /// <summary>
    ///  深度Location转世界坐标
    /// </summary>
    /// <param name="location"></param>
    /// <returns></returns>
    public static Vector3 LocationToWorldPosWithDepth(Vector2Int location)
    {
        Vector2 tempPos = LocationToWorldPos(location);
        return new Vector3(tempPos.x, tempPos.y, GetLocationDepth(location));
    }

    public static float GetLocationDepth(Vector2Int location)
    {
        // Cells higher on screen (larger x - y) get a larger z and so sit behind lower ones; cell
        // (3, 1) gives 0.2.
        return (location.x - location.y) * 0.1f;
    }

    public static float GetLocationDepth(int locX, int locY)
    {
        return (locX - locY) * 0.1f;
    }

    /// <summary>
    /// 浮点location转世界坐标
    /// </summary>
    /// <param name="floatLocation"></param>
    /// <returns></returns>
    public static Vector3 FloatLocationToWorldPosWithDepth(Vector2 floatLocation, float offsetZ = 0)
    {
        Vector3 tempPos = FloatLocationToWorldPos(floatLocation);
        // Depth follows screen height with a small x tie-break: world (2, 0.75) gives z = 0.75 -
        // 0.002 = 0.748 before offsetZ.
        tempPos.z = tempPos.y + tempPos.x * MAP_OBJECT_RENDER_OFFSET + offsetZ;
        return tempPos;
    }

    /// <summary>
    /// 世界坐标
    /// </summary>
    /// <param name="floatLocation"></param>
    /// <returns></returns>
    public static Vector2 FloatLocationToWorldPos(Vector2 floatLocation)
    {
        Vector2 pos = Vector2.zero;
        pos.x = (floatLocation.x + floatLocation.y) * HALF_TILE_WIDTH;
        pos.y = (floatLocation.x - floatLocation.y) * HALF_TILE_HEIGHT;
        return pos;
    }

    /// <summary>
    /// 获得渲染深度
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static Vector3 GetPositionWithDepth(Vector3 pos)
    {
        pos.z = pos.y + pos.x * MAP_OBJECT_RENDER_OFFSET;
        return pos;
    }

    public static Vector3 GetPlayerPostionWithDepth(Vector3 pos, float offsetZ = 0)
    {
        // Gives the same result as GetPositionWithDepth, since x / 1000 equals x * 0.001, plus
        // offsetZ.
        pos.z = pos.y - pos.x / 1000 + offsetZ;
        return pos;
    }

    public static string GetMapFileNameByFloor(int mapid, int servernum, int floor)
    {
        string path;

        if (mapid == 0)
        {
            // Map id 0 uses MAP_PATH/0/floor.dat; other ids add the server number, so map 3,
            // server 2, floor 10 gives 3/2/10.dat.
            path = Path.Combine(GlobalDefine.MAP_PATH, string.Format("{0}/{1}.dat", mapid, floor));
        }
        else
        {
            path = Path.Combine(GlobalDefine.MAP_PATH, string.Format("{0}/{1}/{2}.dat", mapid, servernum, floor));
        }

        return path;
    }

    public static void HideBattleMapEffect()
    {
        m_LastMapEffectIndex = -1;
    }
    #endregion

    Transform mTileLayer;
    Transform mObjectLayer;

    void generateRenderLayer()
    {
        // Tiles and buildings are parented under two separate layer objects below this transform.
        mTileLayer = new GameObject("TileLayer").transform;
        mObjectLayer = new GameObject("ObjectLayer").transform;
        mTileLayer.SetParent(transform);
        mObjectLayer.SetParent(transform);
    }

    void onCameraSizeChange()
    {
        // Saves the old center because resizeMapView resets it, then redraws the same cell with
        // the new slot layout.
        var lastLocation = curMapCenterLoc;
        curMapCenterLoc = invalidLocation;
        resizeMapView();
        internalDraw(lastLocation);
    }

    void resizeMapView()
    {
        // The tile slots are rebuilt only when the camera's visible size differs from cameraRect.
        Vector2 size = mSceneCamera.OrthographicBounds().size;

        if (cameraRect.size == size)
            return;

        cameraRect = new Rect();
        cameraRect.size = size;

        // 扩出来用的渲染
        var tileSize = new Vector2(TILE_WITDH, TILE_HEIGHT);
        // Tiles cover the visible area plus four tile sizes on each axis, that is two tiles beyond
        // each edge.
        cameraRect.size += tileSize * 4;
        cameraRect.center = Vector2.zero;

        buildingRect = new Rect(cameraRect);
        // Buildings are scanned over a rect four tile sizes larger again.
        buildingRect.size += tileSize * 4;
        buildingRect.center = Vector2.zero;

        // 处理一下BuildingRect的偏移量。不需要上方逻逻辑不做更改
        var y = buildingRect.y + buildingRect.height;
        // The top edge stays fixed while the rect grows five tiles wider to the right and ten
        // tiles taller downward.
        buildingRect.size += new Vector2(TILE_WITDH * 5, TILE_HEIGHT * 10);
        buildingRect.y = y - buildingRect.height;

        // 震屏后会修改center的值，保留一份Offset就不需要计算一次了
        buildingCenterOffset = buildingRect.center;

        // All slots below are offsets from center zero. internalDraw adds the current center, so
        // the old center is invalidated here.
        curMapCenterLoc = invalidLocation;

        // 计算newRect对应的Location范围
        float x1 = buildingRect.x;
        float x2 = buildingRect.x + buildingRect.width;
        float y1 = buildingRect.y;
        float y2 = buildingRect.y + buildingRect.height;

        // The corners of the building rect bound the range of cell offsets to scan.
        var leftBottom = WorldPosToLocation(new Vector2(x1, y1), false);
        var rightTop = WorldPosToLocation(new Vector2(x2, y2), false);
        var leftTop = WorldPosToLocation(new Vector2(x1, y2), false);
        var rightBottom = WorldPosToLocation(new Vector2(x2, y1), false);

        int validX1 = leftBottom.x;
        int validX2 = rightTop.x;
        int validZ1 = leftTop.y;
        int validZ2 = rightBottom.y;

        if (listMapTiles == null)
        {
            listMapTiles = new List<MapTile>();
            listExpandBuildTileIds = new List<Vector2Int>();
        }

        int oldTileCount = listMapTiles.Count;
        int oldBuildCount = listExpandBuildTileIds.Count;
        // 计算毗邻扩张的数据
        int newTileCount = -1;
        int newbuildCount = -1;
        // Cells inside cameraRect become tile slots, reusing existing MapTile objects by index and
        // spawning more from the pool. Cells only inside buildingRect are kept as building-only
        // offsets. Both counters start at -1 and are pre-incremented, so adding one after the loop
        // turns them into counts.
        for (int z = validZ1; z <= validZ2; ++z)
        {
            for (int x = validX1; x <= validX2; ++x)
            {
                var position = LocationToWorldPos(new Vector2Int(x, z));

                if (cameraRect.Contains(position))
                {
                    ++newTileCount;
                    if (newTileCount < oldTileCount)
                    {
                        var tile = listMapTiles[newTileCount];
                        tile.SetValid(false);
                        tile.tileId = new Vector2Int(x, z);
                    }
                    else
                    {
                        var spawnTF = mapEntityPool.Spawn("Tile", mTileLayer);
                        var item = new MapTile(spawnTF, new Vector2Int(x, z));
                        item.SetValid(false);
                        listMapTiles.Add(item);
                    }
                }
                else if (buildingRect.Contains(position))
                {
                    ++newbuildCount;

                    if (newbuildCount < oldBuildCount)
                    {
                        listExpandBuildTileIds[newbuildCount] = new Vector2Int(x, z);
                    }
                    else
                    {
                        listExpandBuildTileIds.Add(new Vector2Int(x, z));
                    }
                }
            }
        }

        // Surplus tiles from a larger camera size are returned to the pool, and surplus building
        // offsets are dropped.
        newTileCount += 1;
        if (newTileCount < oldTileCount)
        {
            for (int i = newTileCount; i < oldTileCount; ++i)
            {
                var tile = listMapTiles[i];
                mapEntityPool.Despawn(tile.transform, poolTransform);
                tile.Destroy();
            }
            listMapTiles.RemoveRange(newTileCount, oldTileCount - newTileCount);
        }

        newbuildCount += 1;
        if (newbuildCount < oldBuildCount)
        {
            listExpandBuildTileIds.RemoveRange(newbuildCount, oldBuildCount - newbuildCount);
        }
    }

    #region 建筑池 + 传送门池


    Queue<Transform> idleWarpQueue = new Queue<Transform>();
    public Transform GetWarp()
    {
        // Idle warp transforms are reused first; new ones are spawned under the object layer.
        if (idleWarpQueue.Count > 0)
        {
            return idleWarpQueue.Dequeue();
        }

        return mapEntityPool.Spawn(WarpName, mObjectLayer);
    }

    public void RecyleWarp(Transform mapWarp)
    {
        // Only queues the transform for GetWarp; it is not despawned or hidden here.
        idleWarpQueue.Enqueue(mapWarp);
    }

    /// <summary>
    /// Index into listMapBuilds for each placed building, keyed by locId.
    /// </summary>
    Dictionary<int, int> dicAllBuildMap = new Dictionary<int, int>();
    List<MapBuild> listMapBuilds = new List<MapBuild>();
    /// <summary>
    /// Building infos found by updateBuilding during this draw that still need a MapBuild.
    /// </summary>
    Queue<TileInfoTmp> waitUpdateBuildQueue = new Queue<TileInfoTmp>();

    Queue<Transform> idleNavigateNodeQueue = new Queue<Transform>();

    #endregion

    /// <summary>
    /// 设置寻路节点
    /// </summary>
    public void SetPathNavigate(List<Vector2Int> pathNodes)
    {
        if (m_CurrentMapData == null || isDestroyed)
        {
            return;
        }

        if (pathNodes != null)
        {
            dicNavigateNode.Clear();

            // The initial right step gives a one-node path key 100 and no rotation. The last node
            // reuses the step of the node before it.
            Vector2Int next = Vector2Int.right;
            for (int i = 0, len = pathNodes.Count - 1; i <= len; i++)
            {
                // Every fourth node (indices 3, 7, 11 and so on) gets no arrow.
                if ((i + 1) % 4 == 0) continue;
                Vector2Int pathNode = pathNodes[i];
                if (i < len)
                    next = pathNodes[i + 1] - pathNode;

                // Each step must be to one of the eight neighbors or zero; any other offset has no
                // key in dicPathNodeQuaternion.
                Quaternion q = dicPathNodeQuaternion[next.x * 100 + next.y];

                // Row first: cell (3, 7) gets id 7 * 100000 + 3 = 700003.
                int locId = getLocId(pathNode.y, pathNode.x);

                dicNavigateNode[locId] = q;
            }

            // Arrows are shown only when not in battle.
            bool notInBattle = !BattleDataHolder.IsInBattle;
            // Only the tiles currently drawn are updated here.
            for (int i = 0, iMax = listMapTiles.Count; i < iMax; ++i)
            {
                var tile = listMapTiles[i];

                Quaternion q;

                if (notInBattle && dicNavigateNode.TryGetValue(tile.locId, out q))
                {
                    tile.ShowNavigate(q);
                }
                else
                {
                    tile.ClearNavigate();
                }
            }
        }
        else
        {
            ClearAllPathNavigate();
        }
    }

    public Transform GetNavigateNode()
    {
        if (idleNavigateNodeQueue.Count > 0)
        {
            return idleNavigateNodeQueue.Dequeue();
        }

        // New nodes are cloned from pathNodeTemplate under the tile layer and set to render after
        // forward alpha on the scene camera.
        var clone = Util.Clone(pathNodeTemplate, mTileLayer);

        var effect = clone.GetComponent<RenderOcclusionShowEffect>();
        effect.SetRenderState(mSceneCamera, CameraEvent.AfterForwardAlpha, 1);

        return clone.transform;
    }

    public void RecyleNavigateNode(Transform navigateNode)
    {
        idleNavigateNodeQueue.Enqueue(navigateNode);
    }

    /// <summary>
    /// 清理所有的导航节点
    /// </summary>
    public void ClearAllPathNavigate()
    {
        // An empty dictionary means no tile shows an arrow, so the tile loop is skipped.
        if (dicNavigateNode.Count == 0)
        {
            return;
        }

        dicNavigateNode.Clear();

        for (int i = 0, iMax = listMapTiles.Count; i < iMax; ++i)
        {
            var tile = listMapTiles[i];
            tile.ClearNavigate();
        }
    }

    #region 地图绘制项目

    /// <summary>
    /// Both are sized around zero in resizeMapView and recentered on every internalDraw.
    /// </summary>
    Rect cameraRect = Rect.zero;
    Rect buildingRect = Rect.zero;
    /// <summary>
    /// Building rect center relative to the tile rect center, because the building rect is not
    /// symmetric about it.
    /// </summary>
    Vector2 buildingCenterOffset = Vector2.zero;

    /// <summary>
    /// Per-draw scratch: tiles free for reuse, cells already showing correctly, and cells still
    /// waiting for a sprite.
    /// </summary>
    Queue<MapTile> idleMapTileQueue = new Queue<MapTile>();
    Dictionary<int, bool> dicTileDontUpdate = new Dictionary<int, bool>();
    Dictionary<int, TileInfoTmp> dicTileWaitUpdate = new Dictionary<int, TileInfoTmp>();

    /// <summary>
    /// Incremented on each draw. Buildings not stamped with the current value were not seen this
    /// draw, so they are reused or hidden.
    /// </summary>
    int updateVersion;

    Vector2Int curMapCenterLoc;

    /// <summary>
    /// Tile slots whose tileId is an offset from the center cell.
    /// </summary>
    List<MapTile> listMapTiles;
    List<Vector2Int> listExpandBuildTileIds;
    [SerializeField] GameObject pathNodeTemplate;

    void internalDraw(Vector2Int location)
    {
        // The same center means nothing changed; callers set curMapCenterLoc to invalidLocation to
        // force a redraw.
        if (curMapCenterLoc == location)
            return;

        curMapCenterLoc = location;

        int mapwidth = m_CurrentMapData.width;
        int mapheight = m_CurrentMapData.height;

        ushort[,] tiles = m_CurrentMapData.tileData;

        var center = LocationToWorldPos(curMapCenterLoc);
        cameraRect.center = center;
        buildingRect.center = center + buildingCenterOffset;

        idleMapTileQueue.Clear();
        dicTileDontUpdate.Clear();
        dicTileWaitUpdate.Clear();
        waitUpdateBuildQueue.Clear();

        updateVersion++;

        int locId;

        for (int i = 0, iMax = listMapTiles.Count; i < iMax; ++i)
        {
            var tile = listMapTiles[i];

            // A valid tile still inside the moved camera rect keeps its sprite. Its cell is
            // recorded so no other tile redraws it, and removed from the wait list if an earlier
            // slot already queued it.
            if (tile.isValid && cameraRect.Contains(tile.position))
            {
                if (dicTileWaitUpdate.ContainsKey(tile.locId))
                {
                    dicTileWaitUpdate.Remove(tile.locId);
                }

                dicTileDontUpdate.Add(tile.locId, true);
            }
            else
            {
                // Tiles outside the rect are hidden and become free for cells still needing a
                // sprite.
                tile.SetValid(false);
                idleMapTileQueue.Enqueue(tile);
            }

            // Each slot also names a cell around the new center; a tile, building or sound marker
            // is collected for it if it lies inside the map.
            var loc = tile.tileId + curMapCenterLoc;
            locId = getLocId(loc.y, loc.x);

            if (loc.x >= 0 && loc.y >= 0 && loc.x < mapwidth && loc.y < mapheight)
            {
                uint spriteId = GetTileNoTbl(tiles[loc.x, loc.y]);
                // Ids of 999 or less are markers, not sprites, and go to CheckPlayAudio.
                if (spriteId > 999)
                {
                    if (!dicTileDontUpdate.ContainsKey(locId))
                    {
                        dicTileWaitUpdate.Add(locId, new TileInfoTmp(locId, loc.y, loc.x, spriteId));
                    }
                }
                else
                {
                    CheckPlayAudio(spriteId, loc.x, loc.y);
                }

                updateBuilding(locId, loc.y, loc.x);
            }
        }

        // Cells in the outer ring only update buildings; they never get tiles.
        for (int i = 0, iMax = listExpandBuildTileIds.Count; i < iMax; ++i)
        {
            var loc = listExpandBuildTileIds[i] + curMapCenterLoc;
            locId = getLocId(loc.y, loc.x);

            if (loc.x >= 0 && loc.y >= 0 && loc.x < mapwidth && loc.y < mapheight)
            {
                updateBuilding(locId, loc.y, loc.x);
            }
        }

        // Each waiting cell takes a freed tile from the queue and receives its position and
        // sprite.
        foreach (var pair in dicTileWaitUpdate)
        {
            var idleTile = idleMapTileQueue.Dequeue();
            idleTile.SetValid(true);
            var info = pair.Value;
            idleTile.SetLocation(pair.Key, info.col, info.row);

            Sprite sprite = GetTileSprite(info.spriteId);
            idleTile.SetSprite(sprite);
        }

        // Buildings not stamped this draw take a queued building info while any remain, and are
        // otherwise hidden. dicAllBuildMap is rekeyed to the building's new cell.
        for (int i = 0, iMax = listMapBuilds.Count; i < iMax; ++i)
        {
            var item = listMapBuilds[i];
            if (item.version != updateVersion)
            {
                if (waitUpdateBuildQueue.Count > 0)
                {
                    dicAllBuildMap.Remove(item.locId);

                    item.SetBuildInfo(waitUpdateBuildQueue.Dequeue(), updateVersion);

                    dicAllBuildMap.Add(item.locId, i);
                }
                else
                {
                    item.SetValid(false);
                }
            }
        }

        // Leftover infos spawn new MapBuild objects from the pool.
        while (waitUpdateBuildQueue.Count > 0)
        {
            var btInfo = waitUpdateBuildQueue.Dequeue();
            var newItem = new MapBuild(mapEntityPool.Spawn("Object", mObjectLayer));
            newItem.SetBuildInfo(btInfo, updateVersion);

            dicAllBuildMap.Add(newItem.locId, listMapBuilds.Count);
            listMapBuilds.Add(newItem);
        }

        // Runs the center cell's event only if this draw is allowed to trigger events.
        CheckAutoSendEvent(curMapCenterLoc);
    }

    void cleanMapState()
    {
        // Invalidating the center makes the next draw rebuild. Clearing dicAllBuildMap makes every
        // building be looked up again from objectData.
        curMapCenterLoc = invalidLocation;

        for (int i = 0, iMax = listMapTiles.Count; i < iMax; ++i)
        {
            var tile = listMapTiles[i];
            tile.CleanState();
        }

        for (int i = 0, iMax = listMapBuilds.Count; i < iMax; ++i)
        {
            var item = listMapBuilds[i];
            item.CleanState();
        }

        dicAllBuildMap.Clear();
    }

    int getLocId(int row, int col)
    {
        // Ids stay unique only while columns are below 100000.
        return row * 100000 + col;
    }

    void updateBuilding(int locId, int row, int col)
    {
        int index;

        // A building already placed on this cell is kept and stamped with this draw's version.
        if (dicAllBuildMap.TryGetValue(locId, out index))
        {
            var build = listMapBuilds[index];
            build.SetValid(true);
            build.version = updateVersion;
        }
        else
        {
            // objectData is indexed [col, row], the reverse of this method's argument order.
            uint buildId = GetTileNoTbl(m_CurrentMapData.objectData[col, row]);
            if (buildId > 999)
            {
                waitUpdateBuildQueue.Enqueue(new TileInfoTmp(locId, row, col, buildId));
            }
            else
            {
                CheckPlayAudio(buildId, col, row);
            }
        }
    }

    void onMapRenderDestroy()
    {
        // poolTransform is set in Start, so nothing is despawned if Start never ran.
        if (poolTransform != null)
        {
            if (listMapTiles != null)
            {
                for (int i = 0, iMax = listMapTiles.Count; i < iMax; ++i)
                {
                    var tile = listMapTiles[i];
                    mapEntityPool.Despawn(tile.transform, poolTransform);
                    tile.Destroy();
                }
            }

            listMapTiles = null;

            for (int i = 0, iMax = listMapBuilds.Count; i < iMax; ++i)
            {
                var item = listMapBuilds[i];
                mapEntityPool.Despawn(item.transform, poolTransform);
                item.Destroy();
            }
        }
    }

    #endregion
}
