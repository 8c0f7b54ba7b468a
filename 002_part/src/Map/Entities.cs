using System;
using System.Collections.Generic;
using Hotfix.Core;
using UnityEngine;

/// <summary>Where the signed-in character stands, and the server it plays on.</summary>
public static partial class PlayerDataHolder
{
    public static int serverNumber;
    public static Vector2Int location;
}

public enum CharacterEntityType
{
    Player,
    NPC,
    Vender
}

/// <summary>What the server told of a character on the map; default is the invalid value.</summary>
public struct CharacterData
{
    public int objindex;
    public int x;
    public int y;
    public CharacterEntityType charEntityType;
    /// <summary>Set when the server removed the character from view (an enemy beaten, an NPC gone).</summary>
    public bool hide;

    public bool IsValid()
    {
        return objindex > 0;
    }

    public bool IsHide()
    {
        return hide;
    }
}

/// <summary>The characters the server has shown on the current map.</summary>
public static class EntityDataHolder
{
    public static readonly List<CharacterData> Datas = new List<CharacterData>();

    public static CharacterData Find(Func<CharacterData, bool> match)
    {
        foreach (CharacterData data in Datas)
        {
            if (match(data))
                return data;
        }
        return default;
    }
}

/// <summary>The live entities on the map.</summary>
public static class EntityContainer
{
    internal static readonly List<EntityBase> s_Entities = new List<EntityBase>();

    public static T Find<T>(Func<T, bool> match) where T : EntityBase
    {
        foreach (EntityBase entity in s_Entities)
        {
            if (entity is T t && entity != null && match(t))
                return t;
        }
        return null;
    }

    /// <summary>Drops the entities of the map but the player's own (on entering a battle).</summary>
    public static void Clear()
    {
        foreach (EntityBase entity in s_Entities.ToArray())
            if (entity != null && entity != Manager<PlayerManager>.Instance.playerEntity)
                UnityEngine.Object.Destroy(entity.gameObject);
    }
}

public class EntityBase : MonoBehaviour
{
    public Vector2Int location { get; protected set; }

    protected virtual void Awake()
    {
        EntityContainer.s_Entities.Add(this);
    }

    protected virtual void OnDestroy()
    {
        EntityContainer.s_Entities.Remove(this);
    }

    /// <summary>Puts the entity on a cell.</summary>
    public virtual void SetLocation(Vector2Int cell)
    {
        location = cell;
        transform.position = MapManager.LocationToWorldPosWithDepth(cell);
    }
}

public class NPCEntity : EntityBase
{
    public CharacterData data;

    /// <summary>Talks to (or engages) the character of that index.</summary>
    public static void SendNPCMessage(int objindex)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_NPC_MESSAGE_FUNC, new Proto_CS_NpcMessage { ObjIndex = objindex });
    }

    /// <summary>A click on a cell that holds an NPC talks to it.</summary>
    public static void checkNpcDown(Vector2Int location)
    {
        NPCEntity npc = EntityContainer.Find<NPCEntity>(t => t.location == location);
        if (npc != null && npc.data.IsValid())
            SendNPCMessage(npc.data.objindex);
    }
}

public enum EWalkError
{
    None,
    NoPath,
    Stopped
}

/// <summary>A walk order: where to and whom to tell on arrival.</summary>
public struct WalkRequestInfo
{
    public bool isValid;
    public int id;
    public Vector2Int target;
    public Action<bool, EWalkError> onReach;

    public void Destroy()
    {
        isValid = false;
        onReach = null;
    }
}

/// <summary>
/// An entity's walking: a request gets its route from MapManager.FindPath, then the entity steps
/// one cell each StepTime seconds; OnPathNodeBegin is raised before each step.
/// </summary>
public class WalkSystem
{
    public const float StepTime = 0.2f;
    private static int s_LastId;

    public readonly MEvent<int, int, Vector2Int> OnPathNodeBegin = new MEvent<int, int, Vector2Int>();
    private readonly EntityBase m_Entity;
    private WalkRequestInfo m_Request;
    private List<Vector2Int> m_Path;
    private int m_Node;
    private float m_StepLeft;
    private IDisposable m_Finding;

    public WalkSystem(EntityBase entity)
    {
        m_Entity = entity;
    }

    public bool IsMoving => m_Request.isValid;

    public int MoveTo(Vector2Int target, Action<bool, EWalkError> onReach)
    {
        var request = new WalkRequestInfo { isValid = true, id = ++s_LastId, target = target, onReach = onReach };
        MoveTo(request);
        return request.id;
    }

    /// <summary>Starts (or resumes) a request from the current cell; a running one is replaced.</summary>
    public void MoveTo(WalkRequestInfo request)
    {
        Stop();
        m_Request = request;
        m_Finding = MonoSingleton<MapManager>.instance.FindPath(m_Entity.location, request.target, path =>
        {
            m_Finding = null;
            if (path.Count < 2)
            {
                Finish(path.Count == 0 && m_Entity.location != request.target ? EWalkError.NoPath : EWalkError.None);
                return;
            }
            m_Path = path;
            m_Node = 0;
            m_StepLeft = 0;
            MonoSingleton<MapManager>.instance.SetPathNavigate(path);
        });
        if (m_Finding == null)
            Finish(EWalkError.NoPath);
    }

    /// <summary>Stops on the cell reached and hands back the request, to resume it later.</summary>
    public WalkRequestInfo SaveAndStopCurRequest()
    {
        WalkRequestInfo saved = m_Request;
        Stop();
        return saved;
    }

    private void Stop()
    {
        m_Finding?.Dispose();
        m_Finding = null;
        if (m_Path != null)
        {
            m_Entity.SetLocation(m_Entity.location);
            MonoSingleton<MapManager>.instance.ClearAllPathNavigate();
        }
        m_Path = null;
        m_Request = default;
    }

    private void Finish(EWalkError error)
    {
        Action<bool, EWalkError> onReach = m_Request.onReach;
        Stop();
        onReach?.Invoke(error == EWalkError.None, error);
    }

    public void Update(float deltaTime)
    {
        if (m_Path == null)
            return;
        if (m_StepLeft <= 0)
        {
            if (m_Node + 1 >= m_Path.Count)
            {
                Finish(EWalkError.None);
                return;
            }
            int id = m_Request.id;
            m_Node++;
            OnPathNodeBegin.Dispatch(id, m_Node, m_Path[m_Node]);
            if (m_Path == null || m_Request.id != id)
                return;
            m_StepLeft = StepTime;
            (m_Entity as CharacterEntity)?.LookAtLocation(m_Path[m_Node]);
        }
        m_StepLeft -= deltaTime;
        Vector3 from = MapManager.LocationToWorldPosWithDepth(m_Path[m_Node - 1]);
        Vector3 to = MapManager.LocationToWorldPosWithDepth(m_Path[m_Node]);
        m_Entity.transform.position = Vector3.Lerp(from, to, 1 - Mathf.Max(m_StepLeft, 0) / StepTime);
        if (m_StepLeft <= 0)
            m_Entity.SetLocation(m_Path[m_Node]);
    }
}

/// <summary>A walking character; the player's one also moves the map view and the camera.</summary>
public class CharacterEntity : EntityBase
{
    public WalkSystem walkSys { get; private set; }
    public EDirection direction { get; private set; } = EDirection.Down;
    public readonly CharacterEffectManager characterEffectManager = new CharacterEffectManager();

    protected override void Awake()
    {
        base.Awake();
        walkSys = new WalkSystem(this);
    }

    private void Update()
    {
        walkSys.Update(Time.deltaTime);
    }

    public int MoveTo(Vector2Int target, Action<bool, EWalkError> onReach)
    {
        return walkSys.MoveTo(target, onReach);
    }

    public void LookAtLocation(Vector2Int cell)
    {
        if (cell != location)
            direction = (cell - location).DiamondVector2IntToDirection();
    }

    public override void SetLocation(Vector2Int cell)
    {
        base.SetLocation(cell);
        if (Manager<PlayerManager>.Instance.playerEntity != this)
            return;
        PlayerDataHolder.location = cell;
        MonoSingleton<MapManager>.instance.DrawMapAtLocation(cell);
        MonoSingleton<CameraManager>.instance.SetCameraPos(transform.position);
    }
}

/// <summary>
/// The signed-in character on the map: the server's moves of it, the characters shown around it, the
/// weather and the cells of a maze floor.
/// </summary>
public class PlayerManager : Manager<PlayerManager>
{
    public CharacterEntity playerEntity { get; private set; }
    public WalkSystem walkSystem => playerEntity.walkSys;

    /// <summary>Puts the player on the map at a cell and hooks it to the map's input.</summary>
    public CharacterEntity CreatePlayerEntity(Vector2Int cell)
    {
        playerEntity = new GameObject("Player").AddComponent<CharacterEntity>();
        playerEntity.SetLocation(cell);
        MapManager map = MonoSingleton<MapManager>.instance;
        if (map != null && map.AStar != null)
            map.InitPlayerReference();
        return playerEntity;
    }

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_MAP_CHANGE_FUNC, OnMapChange);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_WEATHER_FUNC, OnWeather);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_MAP_CHARACTER_FUNC, OnMapCharacter);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_MAP_CHECKSUM_FUNC, OnMapCheckSum);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_MAP_DATA_FUNC, OnMapData);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_MAP_CHANGE_FUNC, OnMapChange);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_WEATHER_FUNC, OnWeather);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_MAP_CHARACTER_FUNC, OnMapCharacter);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_MAP_CHECKSUM_FUNC, OnMapCheckSum);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_MAP_DATA_FUNC, OnMapData);
        if (playerEntity != null)
            UnityEngine.Object.Destroy(playerEntity.gameObject);
    }

    /// <summary>A character the server shows on the map, or hides (an enemy beaten); kept by its index.</summary>
    private void OnMapCharacter(byte[] data)
    {
        var msg = NetManager.ReadMsg<Proto_SC_MapCharacter>(data);
        var character = new CharacterData { objindex = msg.ObjIndex, x = msg.X, y = msg.Y, charEntityType = (CharacterEntityType)msg.Type, hide = msg.Hide };
        int index = EntityDataHolder.Datas.FindIndex(d => d.objindex == msg.ObjIndex);
        if (index < 0)
            EntityDataHolder.Datas.Add(character);
        else
            EntityDataHolder.Datas[index] = character;
    }

    /// <summary>The weather around the player, as the server sends it.</summary>
    private void OnWeather(byte[] data)
    {
        var msg = NetManager.ReadMsg<Proto_SC_Weather>(data);
        MapEffectManager.ChangeEffect(msg.Effect, msg.Level, msg.Option);
    }

    /// <summary>
    /// The server moves the player: the floor is loaded (a maze floor takes its size from the message),
    /// then the player stands at the cell.
    /// </summary>
    private void OnMapChange(byte[] data)
    {
        var msg = NetManager.ReadMsg<Proto_SC_MapChange>(data);
        MapManager.MapLoading = true;
        if (msg.MapId != 0)
            MonoSingleton<MapManager>.instance.currentMapData.InitMazeMapData(msg.Width, msg.Height);
        MonoSingleton<MapManager>.instance.LoadMapByFloor(msg.MapId, msg.Floor, MapManager.GetMapFileNameByFloor(msg.MapId, PlayerDataHolder.serverNumber, msg.Floor), msg.Ver, ok =>
        {
            MapManager.MapLoading = false;
            if (!ok)
                return;
            if (playerEntity == null)
                CreatePlayerEntity(new Vector2Int(msg.X, msg.Y));
            else
                playerEntity.SetLocation(new Vector2Int(msg.X, msg.Y));
        });
    }

    /// <summary>The server's checksums of an area: on a mismatch the client asks for the area's cells.</summary>
    private void OnMapCheckSum(byte[] data)
    {
        var msg = NetManager.ReadMsg<Proto_SC_MapCheckSum>(data);
        if (!MonoSingleton<MapManager>.instance.mapCheckSum(msg.MapId, msg.Floor, msg.X1, msg.Y1, msg.X2, msg.Y2, msg.TileSum, msg.PartsSum, msg.EventSum))
            Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_MAP_DATA_FUNC, new Proto_CS_MapData { MapId = msg.MapId, Floor = msg.Floor, X1 = msg.X1, Y1 = msg.Y1, X2 = msg.X2, Y2 = msg.Y2 });
    }

    /// <summary>An area's cells: written into the floor's layers and its file, walked and drawn again.</summary>
    private void OnMapData(byte[] data)
    {
        var msg = NetManager.ReadMsg<Proto_SC_MapData>(data);
        MapManager map = MonoSingleton<MapManager>.instance;
        MapData mapData = map.currentMapData;
        int index = 0;
        for (int y = msg.Y1; y < msg.Y2; y++)
        {
            for (int x = msg.X1; x < msg.X2; x++, index++)
            {
                mapData.tileData[x, y] = (ushort)msg.Tiles[index];
                mapData.objectData[x, y] = (ushort)msg.Objects[index];
                mapData.eventData[x, y] = (ushort)msg.Events[index];
            }
        }
        mapData.SaveMap(msg.MapId, msg.Floor, msg.X1, msg.Y1, msg.X2, msg.Y2);
        mapData.LoadWalkableData(msg.X1, msg.Y1, msg.X2 - 1, msg.Y2 - 1);
        map.AStar.InitializePathfinder(mapData.width, mapData.height, mapData.hitData);
        map.ReDrawMap();
    }
}

public enum WindowButtonType
{
    Yes,
    No
}

/// <summary>The NPC dialogs: which button the player chose last.</summary>
public class NpcManager : Manager<NpcManager>
{
    public WindowButtonType LastSelect;
}

/// <summary>The NPC message window.</summary>
public class UI_WindowsMessage : PlainPanel
{
    public UI_WindowsMessage() : base(EUILayer.Panel)
    {
    }
}
