/*
 * Exercises the map manager on small map files written per test: loading and validating map data,
 * walkability and warp flags, drawing with pooled tiles, paths on and across floors, click-to-walk
 * around enemies, area checksums and server-sent cells for maze floors, battle backdrops and
 * weather. The constructor writes graph.dat and floors 101 and 102 before connecting, then waits
 * for the A* grid, the connection and the login request, so each test starts on a running client.
 * Dispose resets the static entity, battle and ambient-sound state that would otherwise reach the
 * next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using static ClientHarness;

/// <summary>
/// The map on small files the tests write: floor 101 (12x10) is ground 10001 with a few special
/// cells, floor 102 (4x4) is all ground; graph.dat links the warp 101(9,5) to 102(1,1).
/// </summary>
public class MapTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own harness and freshly written
    /// files.
    /// </summary>
    private readonly ClientHarness m_Client = new ClientHarness();
    private static MapManager Map => MonoSingleton<MapManager>.instance;

    /// <summary>
    /// Gives a floor-101 cell's (tile, object, event), which WriteMap stores as layers 0, 1 and 2;
    /// unlisted cells are ground 10001 with nothing else.
    /// </summary>
    private static (ushort, ushort, ushort) Town(int x, int y) => (x, y) switch
    {
        (0, 0) => (205, 0, 0),          // BGM marker: track 13
        (1, 0) => (10001, 250, 0),      // ambient marker 1
        (3, 3) => (10002, 0, 0),        // ground picture hit 0
        (4, 3) => (10003, 0, 0),        // no picture, table hit 1
        (5, 3) => (10004, 0, 0),        // no picture, table hit 0
        (6, 6) => (10001, 12000, 0),    // 2x2 building, blocks up to row 5
        (2, 7) => (10002, 12001, 0),    // fly object over blocked ground
        (3, 7) => (10002, 12002, 0),    // hit object over blocked ground
        (7, 2) => (10001, 0, 2),        // enemy
        (8, 8) => (10001, 0, 1),        // NPC
        (9, 5) => (10001, 0, 0xC003),   // warp, with the read and see flags
        _ => (10001, 0, 0)
    };

    public MapTests()
    {
        Directory.CreateDirectory(GlobalDefine.MAP_PATH);
        // BinaryWriter writes little-endian Int32 and UInt16 values. The six ushorts are the
        // link's two (map, x, y) ends, after a leading int of 2.
        using (var graph = new BinaryWriter(File.Create(Path.Combine(GlobalDefine.MAP_PATH, "graph.dat"))))
        {
            graph.Write(2);
            foreach (ushort v in new ushort[] { 101, 9, 5, 102, 1, 1 }) graph.Write(v);
            graph.Write(1);
            graph.Write((ushort)0);
            graph.Write((ushort)1);
            graph.Write(0);
        }
        WriteMap(101, 12, 10, Town);
        WriteMap(102, 4, 4, (x, y) => (10001, 0, 0));
        // The client connects only once the files exist. The wait needs both the A* grid and the
        // connection, and the login request shows the client got as far as logging in.
        Manager<NetManager>.Instance.Connect();
        Assert.True(Engine.RunUntil(() => Map?.AStar != null && m_Client.Server.Connected));
        Assert.NotNull(m_Client.Server.WaitFor((int)LSSPROTO.LSSPROTO_LOGIN_FUNC, 1000));
    }

    public void Dispose()
    {
        // Static holders outlive the instance, so they are reset here; ToList snapshots the
        // ambient sources before each one is despawned.
        EntityDataHolder.Datas.Clear();
        BattleDataHolder.IsInBattle = false;
        AudioManager.Envs.ToList().ForEach(AudioManager.DespawnEnv);
        m_Client.Dispose();
    }

    /// <summary>
    /// Header: MAP, 0x01 and eight zero bytes, then Int32 width and height, 20 bytes in all. Three
    /// ushort layers follow, rows by y with x fastest, so a file is 20 + 6·w·h bytes (12×10 gives
    /// 740). cut drops that many trailing bytes.
    /// </summary>
    private static string WriteMap(int floor, int w, int h, Func<int, int, (ushort, ushort, ushort)> cell, int cut = 0)
    {
        string file = MapManager.GetMapFileNameByFloor(0, 0, floor);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        var bytes = new List<byte>(Encoding.ASCII.GetBytes("MAP\x01\0\0\0\0\0\0\0\0"));
        bytes.AddRange(BitConverter.GetBytes(w).Concat(BitConverter.GetBytes(h)));
        for (int layer = 0; layer < 3; layer++)
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var c = cell(x, y);
                    bytes.AddRange(BitConverter.GetBytes(layer == 0 ? c.Item1 : layer == 1 ? c.Item2 : c.Item3));
                }
        File.WriteAllBytes(file, bytes.Take(bytes.Count - cut).ToArray());
        return file;
    }

    /// <summary>
    /// The callback must not have run yet, which shows the load is asynchronous; the frame loop is
    /// then pumped until it reports.
    /// </summary>
    private static bool Load(int floor)
    {
        bool? result = null;
        Map.LoadMapByFloor(0, floor, MapManager.GetMapFileNameByFloor(0, 0, floor), 0, ok => result = ok);
        Assert.Null(result);
        Assert.True(Engine.RunUntil(() => result != null));
        return result.Value;
    }

    /// <summary>
    /// The cell's offset from the camera, divided by the half-width (orthographicSize × aspect) and
    /// the half-height, lies in -1..1 and is scaled to pixels; the camera's own cell maps to
    /// mid-screen.
    /// </summary>
    private static Vector3 ScreenOf(Vector2Int cell)
    {
        Camera cam = MonoSingleton<CameraManager>.instance.MainCamera;
        Vector2 d = MapManager.LocationToWorldPos(cell) - (Vector2)cam.transform.position;
        return new Vector3((d.x / (cam.orthographicSize * cam.aspect) + 1) / 2 * Screen.width, (d.y / cam.orthographicSize + 1) / 2 * Screen.height);
    }

    /// <summary>
    /// Press and release fall in separate frames, and one more frame lets the release be handled
    /// before the caller checks.
    /// </summary>
    private static void Click(Vector2Int cell, int button = 0)
    {
        Host.MouseDown(button, ScreenOf(cell));
        Frames(1);
        Host.MouseUp(button);
        Frames(1);
    }

    /// <summary>
    /// CRC-16/T10-DIF over 900 ushorts, the given cells then zeros, turned into bytes by
    /// BitConverter. More than 900 values make the padding length negative and throw.
    /// </summary>
    private static int Sum(params ushort[] cells) => ConvertUtils.CRC16_T10DIF.Compute(cells.Concat(new ushort[900 - cells.Length]).SelectMany(BitConverter.GetBytes).ToArray());

    /// <summary>
    /// Sends a 6×4 map change that puts the player at (1,1), then waits until loading ends, whether
    /// or not the load worked.
    /// </summary>
    private void Maze(int mapId)
    {
        m_Client.Send(LSSPROTO.LSSPROTO_MAP_CHANGE_FUNC, new Proto_SC_MapChange { MapId = mapId, Floor = 1, X = 1, Y = 1, Ver = 1, Width = 6, Height = 4 });
        Assert.True(Engine.RunUntil(() => !MapManager.MapLoading));
    }

    /// <summary>
    /// Layer children in use: matching name, active, not parked at x ≤ -1000, and with a sprite.
    /// </summary>
    private static Transform[] Valid(string layer, string name) => Map.transform.Find(layer).Cast<Transform>()
        .Where(t => t.name == name && t.gameObject.activeSelf && t.localPosition.x > -1000 && t.GetComponent<SpriteRenderer>().sprite != null).ToArray();

    [Fact]
    public void LoadReadsTheThreeLayersAndReportsOnTheFrameLoop()
    {
        // The callback's thread is compared with the test's to show the result is reported on the
        // frame loop.
        int thread = Environment.CurrentManagedThreadId, reported = 0;
        bool? result = null;
        Map.currentMapData.LoadFromFileAsync(0, 101, false, MapManager.GetMapFileNameByFloor(0, 0, 101), ok =>
        {
            result = ok;
            reported = Environment.CurrentManagedThreadId;
        }, 0);
        Assert.True(Engine.RunUntil(() => result != null));
        Assert.True(result);
        Assert.Equal(thread, reported);
        MapData data = Map.currentMapData;
        Assert.Equal((12, 10), (data.width, data.height));
        // Layers are indexed [x, y], matching Town's cells (3,3), (6,6) and (7,2).
        Assert.Equal((10002, 12000, 2), (data.tileData[3, 3], data.objectData[6, 6], data.eventData[7, 2]));
    }

    [Fact]
    public void BadHeaderWrongLengthOrMissingFileIsRefusedWithItsLog()
    {
        var data = new MapData();
        // A file two bytes short fails the length check. The header is then changed on that same
        // short file and the header error is logged, so the header is checked first.
        string file = WriteMap(103, 3, 3, (x, y) => (10001, 0, 0), cut: 2);
        Assert.False(data.LoadFromFile(false, file));
        Assert.Equal("error: 加载地图：地图长度不对", Debug.Lines.Last());
        File.WriteAllBytes(file, Encoding.ASCII.GetBytes("PAM").Concat(File.ReadAllBytes(file).Skip(3)).ToArray());
        Assert.False(data.LoadFromFile(false, file));
        Assert.Equal("error: 加载地图：地图不对", Debug.Lines.Last());
        // A missing path is refused, and a good 3×3 file still loads into the same MapData.
        Assert.False(data.LoadFromFile(false, file + ".none"));
        Assert.Equal("error: 加载地图：未找到地图", Debug.Lines.Last());
        Assert.True(data.LoadFromFile(false, WriteMap(103, 3, 3, (x, y) => (10001, 0, 0))));
    }

    [Fact]
    public void CreateMapWritesAnEmptyFileAndSaveMapWritesARectangleWithFlaggedEvents()
    {
        // serverNumber goes into the file name, so CreateMap(5, 2, 4, 3) is read back at
        // GetMapFileNameByFloor(5, 7, 2); it is set back to 0 at the end.
        PlayerDataHolder.serverNumber = 7;
        var data = new MapData();
        data.CreateMap(5, 2, 4, 3);
        string file = MapManager.GetMapFileNameByFloor(5, 7, 2);
        byte[] bytes = File.ReadAllBytes(file);
        // 4 × 3 cells × 6 bytes + 20 header bytes = 92.
        Assert.Equal(4 * 3 * 6 + 20, bytes.Length);
        Assert.Equal("MAP\x01", Encoding.ASCII.GetString(bytes, 0, 4));
        Assert.All(bytes.Skip(20), b => Assert.Equal(0, b));

        data.InitMazeMapData(4, 3);
        data.tileData[1, 2] = 10001;
        data.objectData[2, 2] = 12000;
        data.eventData[1, 2] = 3;
        data.eventData[0, 0] = 5;
        // SaveMap writes the rectangle given by (1,1) and (3,3), and its events gain 0xC000. So 3
        // reads back as 0xC003 and the empty (2,1) as 0xC000, while (0,0), outside the rectangle,
        // keeps 0.
        data.SaveMap(5, 2, 1, 1, 3, 3);
        Assert.True(data.LoadFromFile(false, file));
        Assert.Equal((10001, 12000), (data.tileData[1, 2], data.objectData[2, 2]));
        Assert.Equal((0xC003, 0xC000, 0), (data.eventData[1, 2], data.eventData[2, 1], data.eventData[0, 0]));
        PlayerDataHolder.serverNumber = 0;
    }

    [Fact]
    public void WalkabilityComesFromGroundObjectsAndTheTableAndEventsAreRead()
    {
        Assert.True(Load(101));
        bool W(int x, int y) => Map.IsWalkable(x, y);
        // Walkable: plain ground, a no-picture tile with table hit 1, a fly object over blocked
        // ground, (8,6) just past the building, and the enemy cell. Blocked: hit 0 in ground or
        // table, a hit object, the unknown tile 205, the building's footprint with (6,5) and
        // (7,5), and cells outside 0..11 × 0..9.
        Assert.True(W(1, 1) && W(4, 3) && W(2, 7) && W(8, 6) && W(7, 2));
        Assert.False(W(3, 3) || W(5, 3) || W(3, 7) || W(0, 0) || W(6, 6) || W(7, 5) || W(6, 5) || W(12, 1) || W(-1, 1));
        Assert.Contains("error: 地块=(0x0)205 未找着,请联系客服", Debug.Lines);
        Assert.True(Map.IsWarpPoint(9, 5));
        Assert.False(Map.IsWarpPoint(8, 5));
        Assert.Equal(MapEventType.Warp, Map.GetMapEvent(new Vector2Int(9, 5)));
        Assert.Equal(MapNpcType.Enemy, Map.GetNpcType(new Vector2Int(7, 2)));
        Assert.Equal(MapNpcType.Talk, Map.GetNpcType(new Vector2Int(8, 8)));
        // The warp's event value gives no NPC type.
        Assert.Equal(MapNpcType.None, Map.GetNpcType(new Vector2Int(9, 5)));
    }

    [Fact]
    public void WarpFlagsComeFromTheWarpTableOfTheLoadedFloorOnly()
    {
        Assert.True(Load(102));
        // On 102 the flag is at (0,1), while (1,1), where the link arrives, gets none.
        Assert.True(Map.IsWarpPoint(0, 1));
        Assert.False(Map.IsWarpPoint(1, 1));
        Assert.True(Load(101));
        Assert.True(Map.IsWarpPoint(9, 5));
        // Loading 101 ORs 0x1000 into the warp cell's 0xC003.
        Assert.Equal(0x1000 | 0xC003, Map.currentMapData.eventData[9, 5]);
        // Centring on the NPC or the enemy sends no map event.
        Map.DrawMapAtLocation(new Vector2Int(8, 8));
        Map.DrawMapAtLocation(new Vector2Int(7, 2));
        Frames(5);
        Assert.Null(m_Client.Server.WaitFor((int)LSSPROTO.LSSPROTO_MAP_EVENT_FUNC, 100));
    }

    [Fact]
    public void DrawingPlacesTilesAndBuildingsSendsTheCentreWarpOnceAndFollowsTheCameraSize()
    {
        Assert.True(Load(101));
        // Centring on the warp sends a Warp event with event id 0 and the cell, and sets warp id
        // 0.
        Map.DrawMapAtLocation(new Vector2Int(9, 5));
        var ev = m_Client.Received<Proto_CS_MapEvent>(LSSPROTO.LSSPROTO_MAP_EVENT_FUNC);
        Assert.Equal(((int)MapEventType.Warp, 0, 9, 5), (ev.Type, ev.EventId, ev.X, ev.Y));
        Assert.Equal(0, Map.currentWarpID);
        Transform[] tiles = Valid("TileLayer", "Tile");
        // 119 tiles are in use, one fewer than the 12 × 10 = 120 cells.
        Assert.Equal(119, tiles.Length);
        Transform Tile(int x, int y) => tiles.Single(t => t.localPosition.x == MapManager.LocationToWorldPos(x, y).x && t.localPosition.y == MapManager.LocationToWorldPos(x, y).y);
        Assert.Equal("tile/10001", Tile(1, 1).GetComponent<SpriteRenderer>().sprite.name);
        // A tile with no picture gets the tile/999 sprite.
        Assert.Equal("tile/999", Tile(4, 3).GetComponent<SpriteRenderer>().sprite.name);
        var builds = Valid("ObjectLayer", "Object").Select(t => t.GetComponent<SpriteRenderer>().sprite?.name).ToArray();
        Assert.Equal(new[] { "graphic/12000", "graphic/12001", "graphic/12002" }, builds.OrderBy(n => n));
        Assert.Single(Map.transform.Find("ObjectLayer").Cast<Transform>(), t => t.name == "Warp" && t.localPosition.x > -1000);
        // The BGM marker at (0,0) sets the track, and the ambient marker at (1,0) spawns one
        // source at that cell's depth-aware position.
        Assert.Equal(13, Singleton<AudioUtil>.Instance.CurrentBGM);
        Assert.Equal(MapManager.LocationToWorldPosWithDepth(new Vector2Int(1, 0)), AudioManager.Envs.Single().position);

        // Redrawing at the same centre must not send the warp event again.
        Map.ReDrawMap();
        Map.DrawMapAtLocation(new Vector2Int(9, 5));
        Frames(5);
        Assert.Null(m_Client.Server.WaitFor((int)LSSPROTO.LSSPROTO_MAP_EVENT_FUNC, 100));

        int grid = Map.transform.Find("TileLayer").childCount;
        // Camera size 1 shrinks the tile pool to at most a quarter of its children. Fewer tiles
        // than in the first draw are in use, with the centre (9,5) among them.
        MonoSingleton<CameraManager>.instance.MainCamera.orthographicSize = 1;
        Frames(1);
        Assert.InRange(Map.transform.Find("TileLayer").childCount, 1, grid / 4);
        Assert.InRange(Valid("TileLayer", "Tile").Length, 1, 118);
        Assert.Contains(Valid("TileLayer", "Tile"), t => t.localPosition == (Vector3)MapManager.LocationToWorldPos(9, 5));
    }

    [Fact]
    public void ATileMovedOffAWarpAndTheRouteGivesBothMarkersBack()
    {
        Assert.True(Load(101));
        // With a route over (9,5), a tile moved onto that cell brings up the path and warp
        // markers, and moving it to (2,2) gives both back. The key is y × 100000 + x, so (9,5) is
        // 500009.
        Map.SetPathNavigate(new List<Vector2Int> { new Vector2Int(9, 5), new Vector2Int(9, 6) });
        var tile = new MapTile(new GameObject("Tile", typeof(SpriteRenderer)).transform, Vector2Int.zero);
        tile.SetValid(true);
        string[] Markers() => new[] { "ObjectLayer", "TileLayer" }.SelectMany(l => Map.transform.Find(l).Cast<Transform>())
            .Where(t => t.localPosition.x > -1000 && t.name != "Tile").Select(t => t.name).OrderBy(n => n).ToArray();
        tile.SetLocation(5 * 100000 + 9, 9, 5);
        Assert.Equal(new[] { "pathNodeTemplate", "Warp" }, Markers());
        tile.SetLocation(2 * 100000 + 2, 2, 2);
        Assert.Empty(Markers());
    }

    [Fact]
    public void RoutesOnOneMapAndAcrossMapsComeBackOnTheFrameLoop()
    {
        Assert.True(Load(101));
        List<Vector2Int> path = null;
        // FindPath returns a handle at once and delivers the path later through the callback.
        // (1,1) to (10,1) takes 10 cells, both ends included, each step walkable and at most one
        // diagonal away.
        Assert.NotNull(Map.FindPath(new Vector2Int(1, 1), new Vector2Int(10, 1), p => path = p));
        Assert.True(Engine.RunUntil(() => path != null));
        Assert.Equal((new Vector2Int(1, 1), new Vector2Int(10, 1), 10), (path[0], path.Last(), path.Count));
        Assert.All(path.Skip(1).Zip(path), s => Assert.True(Map.IsWalkable(s.First) && (s.First - s.Second).sqrMagnitude <= 2));

        List<MapPoint> Route(MapPoint a, MapPoint b)
        {
            List<MapPoint> route = null;
            Map.GeneralPath(a, b, r => route = r);
            Assert.True(Engine.RunUntil(() => route != null));
            return route;
        }
        MapPoint P(ushort map, ushort x, ushort y) => new MapPoint(map, x, y);
        // Across floors the route is start, warp (9,5), arrival (102,1,1), target; on one floor it
        // is just both ends. An unwalkable or default target, or a missing graph file, gives none,
        // and the link works one way only.
        Assert.Equal(new[] { P(101, 2, 5), P(101, 9, 5), P(102, 1, 1), P(102, 3, 3) }, Route(P(101, 2, 5), P(102, 3, 3)));
        Assert.Equal(new[] { P(101, 1, 1), P(101, 10, 1) }, Route(P(101, 1, 1), P(101, 10, 1)));
        Assert.Empty(Route(P(101, 1, 1), P(101, 3, 3)));
        Assert.Empty(Route(P(101, 1, 1), default));
        Assert.True(PathFinder.CanWarpFromAToB(P(101, 9, 5), P(102, 1, 1)));
        Assert.False(PathFinder.CanWarpFromAToB(P(102, 1, 1), P(101, 9, 5)));
        Assert.Empty(new PathFinder { graphDataPath = "none.dat" }.GeneratePath(P(101, 1, 1), P(101, 10, 1)));
    }

    [Fact]
    public void ClickWalksThereRightClickLooksAndAnEnemyStopsTheWalkUntilItIsBeaten()
    {
        m_Client.Send(LSSPROTO.LSSPROTO_MAP_CHANGE_FUNC, new Proto_SC_MapChange { Floor = 101, X = 2, Y = 5 });
        Assert.True(Engine.RunUntil(() => Manager<PlayerManager>.Instance.playerEntity != null));
        CharacterEntity player = Manager<PlayerManager>.Instance.playerEntity;
        // A left click shows the flag at the cell and walks there; the shared PlayerDataHolder
        // location follows on arrival.
        Click(new Vector2Int(5, 5));
        Assert.True(Map.clickFlagGameObject.activeSelf);
        Assert.Equal((Vector3)MapManager.LocationToWorldPos(5, 5), Map.clickFlagTransform.position);
        Assert.True(player.walkSys.IsMoving);
        Assert.True(Engine.RunUntil(() => player.location == new Vector2Int(5, 5) && !player.walkSys.IsMoving));
        Assert.Equal(new Vector2Int(5, 5), PlayerDataHolder.location);

        // Hovering over (5,8) and then right-clicking it turns the player Up without walking.
        Host.MouseMove(ScreenOf(new Vector2Int(5, 8)));
        Frames(1);
        Click(new Vector2Int(5, 8), 1);
        Assert.Equal(EDirection.Up, player.direction);
        Assert.False(player.walkSys.IsMoving);

        // Clicking enemy 9 at (7,2) sends an NPC message with its index and stops the player on a
        // neighbouring cell, at squared distance 1 or 2.
        m_Client.Send(LSSPROTO.LSSPROTO_MAP_CHARACTER_FUNC, new Proto_SC_MapCharacter { ObjIndex = 9, X = 7, Y = 2 });
        Click(new Vector2Int(7, 2));
        Assert.Equal(9, m_Client.Received<Proto_CS_NpcMessage>(LSSPROTO.LSSPROTO_NPC_MESSAGE_FUNC).ObjIndex);
        Assert.False(player.walkSys.IsMoving);
        Vector2Int stop = player.location;
        Assert.InRange((stop - new Vector2Int(7, 2)).sqrMagnitude, 1, 2);
        // The enemy hides during the battle. After the flag clears, the player waits 25 frames in
        // place and then steps onto (7,2).
        BattleDataHolder.IsInBattle = true;
        Frames(10);
        m_Client.Send(LSSPROTO.LSSPROTO_MAP_CHARACTER_FUNC, new Proto_SC_MapCharacter { ObjIndex = 9, X = 7, Y = 2, Hide = true });
        BattleDataHolder.IsInBattle = false;
        Frames(25);
        Assert.Equal(stop, player.location);
        Assert.True(Engine.RunUntil(() => player.location == new Vector2Int(7, 2), 30));
    }

    [Fact]
    public void AClickMidStepWalksTheNewRouteFromTheCellReached()
    {
        Assert.True(Load(101));
        // The player is made directly, with no map change; the log count marks where to start
        // looking for exceptions.
        CharacterEntity player = Manager<PlayerManager>.Instance.CreatePlayerEntity(new Vector2Int(1, 1));
        int lines = Debug.Lines.Count;
        Click(new Vector2Int(10, 1));
        Assert.True(Engine.RunUntil(() => player.location != new Vector2Int(1, 1)));
        Frames(2);
        // The second click lands two frames after the first step began, so the new route starts
        // from the cell reached.
        Click(new Vector2Int(1, 2));
        Assert.True(Engine.RunUntil(() => player.location == new Vector2Int(1, 2) && !player.walkSys.IsMoving));
        Assert.DoesNotContain(Debug.Lines.Skip(lines), l => l.StartsWith("exception"));
    }

    [Fact]
    public void AnEnemyStillThereAfterTheBattleDropsTheWalk()
    {
        Assert.True(Load(101));
        CharacterEntity player = Manager<PlayerManager>.Instance.CreatePlayerEntity(new Vector2Int(5, 2));
        m_Client.Send(LSSPROTO.LSSPROTO_MAP_CHARACTER_FUNC, new Proto_SC_MapCharacter { ObjIndex = 9, X = 7, Y = 2 });
        Click(new Vector2Int(7, 2));
        Assert.NotNull(m_Client.Received<Proto_CS_NpcMessage>(LSSPROTO.LSSPROTO_NPC_MESSAGE_FUNC));
        Vector2Int stop = player.location;
        // The enemy is never hidden here, so after the battle the walk is dropped and the player
        // stays at the stopping cell.
        BattleDataHolder.IsInBattle = true;
        Frames(5);
        BattleDataHolder.IsInBattle = false;
        Frames(60);
        Assert.Equal(stop, player.location);
        Assert.False(player.walkSys.IsMoving);
    }

    [Fact]
    public void ChecksumComparesTheCrcOfTheAreaWithTheServersSums()
    {
        // 0xD0DB is the standard CRC-16/T10-DIF check value for ASCII 123456789.
        Assert.Equal(0xD0DB, ConvertUtils.CRC16_T10DIF.Compute(Encoding.ASCII.GetBytes("123456789")));
        Assert.True(Load(101));
        // The three values per layer match cells (7,5), (8,5) and (9,5). The warp's event counts
        // as 3, without the 0x1000 and 0xC000 bits stored after loading, so a sum over the raw
        // value fails, as does one with a tile missing.
        int tiles = Sum(10001, 10001, 10001), objects = Sum(0, 0, 0), events = Sum(0, 0, 3);
        Assert.True(Map.mapCheckSum(0, 101, 7, 5, 10, 6, tiles, objects, events));
        Assert.False(Map.mapCheckSum(0, 101, 7, 5, 10, 6, tiles, objects, Sum(0, 0, 0x1000 | 0xC003)));
        Assert.False(Map.mapCheckSum(0, 101, 7, 5, 10, 6, Sum(10001, 10001), objects, events));
    }

    [Fact]
    public void AMazeFloorTakesItsSizeFromTheMapChangeAndAFailedLoadEndsTheLoading()
    {
        Assert.True(Load(101));
        Maze(5);
        MapData data = Map.currentMapData;
        // Width 6 and height 4 come from the message; tiles start at zero and the file is 6 × 4 ×
        // 6 + 20 = 164 bytes.
        Assert.Equal((6, 4, new Vector2Int(1, 1)), (data.width, data.height, Manager<PlayerManager>.Instance.playerEntity.location));
        Assert.All(data.tileData.Cast<ushort>(), t => Assert.Equal(0, t));
        Assert.Equal(6 * 4 * 6 + 20, new FileInfo(MapManager.GetMapFileNameByFloor(5, 0, 1)).Length);

        // An empty file named 6 in the map folder makes map 6 fail to load; loading still ends and
        // the current map stays 5.
        File.WriteAllText(Path.Combine(GlobalDefine.MAP_PATH, "6"), "");
        Maze(6);
        Assert.Equal(5, Map.currentMapID);
    }

    [Fact]
    public void AMismatchedChecksumAsksForTheAreaWhoseCellsAreSavedDrawnAndWalked()
    {
        Maze(5);
        // 24 cells row by row: tiles[9] is (3,1) and events[5] is (5,0).
        ushort[] tiles = Enumerable.Repeat((ushort)10001, 24).ToArray(), none = new ushort[24], events = new ushort[24];
        tiles[9] = 10002;
        events[5] = 1;
        var sums = new Proto_SC_MapCheckSum { MapId = 5, Floor = 1, X2 = 6, Y2 = 4, TileSum = Sum(tiles), PartsSum = Sum(none), EventSum = Sum(events) };
        // These sums differ from the fresh all-zero floor, so the client asks for the whole area
        // (0,0)–(6,4).
        m_Client.Send(LSSPROTO.LSSPROTO_MAP_CHECKSUM_FUNC, sums);
        var ask = m_Client.Received<Proto_CS_MapData>(LSSPROTO.LSSPROTO_MAP_DATA_FUNC);
        Assert.Equal((5, 1, 0, 0, 6, 4), (ask.MapId, ask.Floor, ask.X1, ask.Y1, ask.X2, ask.Y2));

        var cells = new Proto_SC_MapData { MapId = 5, Floor = 1, X2 = 6, Y2 = 4 };
        cells.Tiles.AddRange(tiles.Select(t => (uint)t));
        cells.Objects.AddRange(none.Select(t => (uint)t));
        cells.Events.AddRange(events.Select(t => (uint)t));
        // The cells are saved to the floor's file, with event 1 stored as 0xC001. They are drawn,
        // 23 plain tiles around the 10002 one, and walked on: (3,1) is blocked and (4,2) is
        // reachable.
        m_Client.Send(LSSPROTO.LSSPROTO_MAP_DATA_FUNC, cells);
        var saved = new MapData();
        Assert.True(saved.LoadFromFile(false, MapManager.GetMapFileNameByFloor(5, 0, 1)));
        Assert.Equal((10002, 10001, 0xC001), (saved.tileData[3, 1], saved.tileData[4, 2], saved.eventData[5, 0]));
        Assert.Equal(23, Valid("TileLayer", "Tile").Count(t => t.GetComponent<SpriteRenderer>().sprite.name == "tile/10001"));
        Assert.False(Map.IsWalkable(3, 1));
        Click(new Vector2Int(4, 2));
        Assert.True(Engine.RunUntil(() => Manager<PlayerManager>.Instance.playerEntity.location == new Vector2Int(4, 2)));

        // With the data now matching, the same sums ask for nothing.
        m_Client.Send(LSSPROTO.LSSPROTO_MAP_CHECKSUM_FUNC, sums);
        Assert.Null(m_Client.Server.WaitFor((int)LSSPROTO.LSSPROTO_MAP_DATA_FUNC, 100));
    }

    [Fact]
    public void TheLoadedFloorSetsItsEffects()
    {
        // Floor 30689 turns the cloudy effect on, and loading 101 turns it off.
        WriteMap(30689, 3, 3, (x, y) => (10001, 0, 0));
        Assert.True(Load(30689));
        Assert.True(Host.Find("CloudyEffect").activeSelf);
        Assert.True(Load(101));
        Assert.False(Host.Find("CloudyEffect").activeSelf);
    }

    [Fact]
    public void BattleMapHidesTheMapShowsTheBackdropAndTheAttributeThenComesBack()
    {
        Assert.True(Load(101));
        CharacterEntity player = Manager<PlayerManager>.Instance.CreatePlayerEntity(new Vector2Int(4, 4));
        CameraManager cam = MonoSingleton<CameraManager>.instance;
        // Index 5 hides the map and shows the battle root with its backdrop and white back. It
        // keeps the attribute hidden, turns post effects off and centres the camera on the origin.
        Map.LoadBattleMapByIndex(5);
        Assert.False(Map.gameObject.activeSelf);
        Assert.True(Host.Find("BattleMapRoot").activeSelf);
        Assert.Equal("assets/res/art/ui/spritebg/map/5.png", Host.Find("BattleMapRenderer").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Same(ScreenTransitionPanel.captureTextureWhite, Host.Find("BattleMapBack").GetComponent<SpriteRenderer>().sprite.texture);
        Assert.False(Host.Find("BattleAttr").activeSelf || cam.PostEffectEnabled);
        Assert.Equal(Vector3.zero, (Vector3)(Vector2)cam.MainCamera.transform.position);

        // SetBattleAttr shows and plays animation 7; SetBattleAttrVisible(false) hides it.
        Map.SetBattleAttr(7);
        var anim = Host.Find("BattleAttr").GetComponent<SimpleAnimator>();
        Assert.True(anim.gameObject.activeSelf && anim.IsPlaying && anim.curAnimId == 7);
        Map.SetBattleAttrVisible(false);
        Assert.False(anim.gameObject.activeSelf);

        // Clearing restores the map and post effects, hides the battle root and puts the camera
        // back over the player.
        Map.ClearBattleMap();
        Assert.True(Map.gameObject.activeSelf && cam.PostEffectEnabled);
        Assert.False(Host.Find("BattleMapRoot").activeSelf);
        Assert.Equal((Vector2)player.transform.position, (Vector2)cam.MainCamera.transform.position);
    }

    [Fact]
    public void WeatherTurnsItsEffectsOnAndOffAndFollowsTheCamera()
    {
        bool On(string name) => Host.Find(name).activeSelf;
        (bool, bool, bool) Weather(int effect)
        {
            m_Client.Send(LSSPROTO.LSSPROTO_WEATHER_FUNC, new Proto_SC_Weather { Effect = effect });
            return (On("RainEffect"), On("SnowyEffect"), On("CloudyEffect"));
        }
        Assert.Equal((false, false, false), (On("RainEffect"), On("SnowyEffect"), On("CloudyEffect")));
        // Codes seen here: 1 is rain, 2 is snow, 3 and 5 are both, 8 is cloudy and 0 turns all
        // off.
        Assert.Equal((true, false, false), Weather(1));
        Assert.Equal((false, true, false), Weather(2));
        Assert.Equal((true, true, false), Weather(3));
        Assert.Equal((true, true, false), Weather(5));
        Assert.Equal((false, false, true), Weather(8));
        // While an effect is on, the particle parent follows the camera; with all off, it stays at
        // (10,4).
        MonoSingleton<CameraManager>.instance.SetCameraPos(new Vector3(10, 4));
        Frames(1);
        Assert.Equal(new Vector3(10, 4, 0), Host.Find("ParticalEffectParentTransform").transform.position);
        Assert.Equal((false, false, false), Weather(0));
        MonoSingleton<CameraManager>.instance.SetCameraPos(new Vector3(3, 3));
        Frames(1);
        Assert.Equal(new Vector3(10, 4, 0), Host.Find("ParticalEffectParentTransform").transform.position);
    }
}
