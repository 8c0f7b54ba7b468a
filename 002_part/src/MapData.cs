/*
 * Keeps a map's ground, object and event layers as ushort grids and derives a walkability grid
 * from them. A map file holds a 12-byte header starting with MAP, then width and height as ints,
 * then the three layers of width times height ushorts, row after row; a file is accepted only when
 * it is exactly 20 + 6·width·height bytes long. LoadFromFile reads a file into memory, CreateMap
 * writes a zeroed file when none of the right size exists, SaveMap writes a rectangle back in
 * place, and LoadWalkableData fills hitData, which IsWalkable reads. A static lock keeps reading,
 * saving and walkability passes on any instance from overlapping while LoadFromFileAsync reads on
 * a worker thread.
 */
using cfg;
using System;
using System.IO;
using UniRx;
using UnityEngine;

/// <summary>
/// Integer rectangle whose min and max corners are both inclusive.
/// </summary>
public struct BoundsInt2D
{
    public Vector2Int min;
    public Vector2Int max;

    public BoundsInt2D(int startX, int startY, int endX, int endY)
    {
        min = new Vector2Int(startX, startY);
        max = new Vector2Int(endX, endY);
    }

    public void SetMinMax(Vector2Int min, Vector2Int max)
    {
        this.min = min;
        this.max = max;
    }

    /// <summary>
    /// Edges count as inside. With min (0,0) and max (9,9), (9,9) is contained and (10,0) is not.
    /// If min exceeds max on an axis, nothing is contained.
    /// </summary>
    public bool Contains(Vector2Int position)
    {
        if (position.x < min.x || position.x > max.x || position.y < min.y || position.y > max.y)
            return false;
        return true;
    }

    public override string ToString()
    {
        return string.Format("Min:{0} Max:{1}", min, max);
    }
}


[Serializable]
public class MapData
{
    /// <summary>
    /// These two flags are ORed into every event value that SaveMap writes. ReadAreaData's 0xFFF
    /// mask strips them again.
    /// </summary>
    public const ushort MAP_READ_FLAG = 0x8000;
    public const ushort MAP_SEE_FLAG = 0x4000;
    /// <summary>
    /// Static, so one lock is shared by every MapData instance.
    /// </summary>
    static object lockObj = new object();

    public int width { get; private set; }
    public int height { get; private set; }
    public Vector2Int size { get; private set; }
    /// <summary>
    /// All layer grids are indexed [x, y], column first.
    /// </summary>
    public ushort[,] tileData { get; private set; }
    public ushort[,] objectData { get; private set; }
    public ushort[,] eventData { get; private set; }
    /// <summary>
    /// Holds MapHit codes and is filled only by LoadWalkableData.
    /// </summary>
    public byte[,] hitData { get; private set; }
    public bool isLoaded { get; private set; }
    public bool fullWalkableDataIsLoaded { get; private set; }
    public bool LoadFromFile(bool mazeMap, string fileName, int mapid = 0, int floor = 0, long ver = 0)
    {
        if (mazeMap)
        {
            // Maze maps skip reading. A file of the current in-memory width and height is created
            // if needed, and the map counts as loaded.
            isLoaded = true;
            CreateMap(mapid, floor, width, height);
            return true;
        }

        // If the file on disk does not match the current size, the file is rebuilt by CreateMap and
        // not read; the layers in memory stay as they are.
        if (mapid > 0 && !CheckMazeMapReload(fileName))
        {
            isLoaded = true;
            // CreateMap builds its own path from mapid, floor and the server number, not from
            // fileName.
            CreateMap(mapid, floor, width, height);
            Debug.LogError(string.Format("副本地图版本号：{0}", ver));
            return true;
        }

        if (!File.Exists(fileName))
        {
            Debug.LogError("加载地图：未找到地图");
            return false;
        }

        lock (lockObj)
        {
            // Both flags drop to false before reading and stay false on every failure below. A
            // failed load therefore clears isLoaded even after an earlier success.
            fullWalkableDataIsLoaded = false;
            isLoaded = false;
            var file = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

            int intLen = 4;
            int shortLen = 2;

            var intBytes = new byte[intLen];
            file.Read(intBytes, 0, intLen);
            // Four bytes are read, but only the first three are compared against MAP.
            if (intBytes.ToStr(0, 3) != "MAP")
            {
                Debug.LogError("加载地图：地图不对");
                file.Close();
                return false;
            }

            // The 4 bytes read plus the 8 skipped reach offset 12, where the width starts.
            file.Seek(sizeof(int) * 2, SeekOrigin.Current);
            file.Read(intBytes, 0, intLen);
            width = BitConverter.ToInt32(intBytes, 0);
            file.Read(intBytes, 0, intLen);
            height = BitConverter.ToInt32(intBytes, 0);
            size = new Vector2Int(width, height);

            // Example: a 100 by 80 map needs 100·80·2·3 + 20 = 48020 bytes. When this check fails,
            // width, height and size have already been replaced, while the layers keep their
            // previous contents.
            if (width * height * shortLen * 3 + intLen * 2 + sizeof(int) * 3 != file.Length)
            {
                Debug.LogError("加载地图：地图长度不对");
                file.Dispose();
                return false;
            }

            // Everything after the 20-byte header: the three layers back to back.
            int bodyLen = (int)(file.Length - intLen * 2 - sizeof(int) * 3);
            var bodyBytes = new byte[bodyLen];
            file.Read(bodyBytes, 0, bodyLen);

            int curIndex = 0;
            tileData = new ushort[width, height];
            // hitData is allocated all zero here and is not filled until a LoadWalkableData method
            // runs.
            hitData = new byte[width, height];
            // y is the outer loop and x the inner, so the file stores whole rows in order.
            // curIndex carries on across the three loops, so the layers are read in sequence.
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    tileData[x, y] = BitConverter.ToUInt16(bodyBytes, curIndex);
                    curIndex += shortLen;
                }
            }

            objectData = new ushort[width, height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    objectData[x, y] = BitConverter.ToUInt16(bodyBytes, curIndex);
                    curIndex += shortLen;
                }
            }

            eventData = new ushort[width, height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    eventData[x, y] = BitConverter.ToUInt16(bodyBytes, curIndex);
                    curIndex += shortLen;
                }
            }

            file.Dispose();
            isLoaded = true;
            return true;
        }
    }

    /// <summary>
    /// Returns true only when the file exists, starts with MAP, stores the same width and height as
    /// memory, and has the matching length. Before any load or InitMazeMapData, width and height
    /// are 0, so any file of nonzero size fails and LoadFromFile recreates it.
    /// </summary>
    private bool CheckMazeMapReload(string fileName)
    {
        if (!File.Exists(fileName))
        {
            return false;
        }

        var file = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

        int intLen = 4;
        int shortLen = 2;

        var intBytes = new byte[intLen];
        file.Read(intBytes, 0, intLen);
        if (intBytes.ToStr(0, 3) != "MAP")
        {
            Debug.LogError("加载地图：地图不对");
            file.Close();
            return false;
        }

        file.Seek(sizeof(int) * 2, SeekOrigin.Current);
        file.Read(intBytes, 0, intLen);

        if (width != BitConverter.ToInt32(intBytes, 0))
        {
            file.Close();
            return false;
        }
        file.Read(intBytes, 0, intLen);
        if (height != BitConverter.ToInt32(intBytes, 0))
        {
            file.Close();
            return false;
        }

        if (width * height * shortLen * 3 + intLen * 2 + sizeof(int) * 3 != file.Length)
        {
            file.Close();
            return false;
        }

        file.Close();
        return true;
    }

    /// <summary>
    /// Loads on a worker thread and reports on the main thread; an exception reports false.
    /// </summary>
    public void LoadFromFileAsync(int mapid, int floor, bool mazeMap, string fileName, Action<bool> onComplete, long ver)
    {
        Observable.Start(() => { return LoadFromFile(mazeMap, fileName, mapid, floor, ver); }).ObserveOnMainThread()
        .Subscribe(result =>
        {
            if (onComplete != null)
                onComplete(result);
        }, ex =>
        {
            if (onComplete != null)
                onComplete(false);
        });
    }

    /// <summary>
    /// 30 by 30 scratch buffers that ReadAreaData fills. A window larger than 900 cells would run
    /// past their end.
    /// </summary>
    public ushort[] checktiles { get; private set; } = new ushort[30 * 30];
    public ushort[] checkobjs { get; private set; } = new ushort[30 * 30];
    public ushort[] checkevents { get; private set; } = new ushort[30 * 30];

    /// <summary>
    /// Sizes all four grids fresh and zeroed without touching a file. The maze branch of
    /// LoadFromFile later passes this width and height to CreateMap.
    /// </summary>
    public void InitMazeMapData(int maxx, int maxy)
    {
        width = maxx;
        height = maxy;
        size = new Vector2Int(width, height);
        tileData = new ushort[width, height];
        objectData = new ushort[width, height];
        eventData = new ushort[width, height];
        hitData = new byte[width, height];
    }

    /// <summary>
    /// Makes sure a file of exactly maxx by maxy exists for mapid and floor. A matching file is
    /// left as it is; otherwise it is deleted and rewritten with zeros. The in-memory layers are
    /// not touched.
    /// </summary>
    public void CreateMap(int mapid, int floor, int maxx, int maxy)
    {
        bool isChange = false;

        var fileName = MapManager.GetMapFileNameByFloor(mapid, PlayerDataHolder.serverNumber, floor);
        if (File.Exists(fileName))
        {
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[sizeof(int)];
                // Width sits at offset 12, right after the header, and height follows it.
                fs.Seek(3 * 4, SeekOrigin.Begin);
                fs.Read(bytes, 0, bytes.Length);
                int w = BitConverter.ToInt32(bytes, 0);
                fs.Read(bytes, 0, bytes.Length);
                int h = BitConverter.ToInt32(bytes, 0);
                if (w != maxx || h != maxy)
                {
                    isChange = true;
                }
                else
                {
                    // Same length rule as LoadFromFile: 6 bytes per cell plus the 20-byte header.
                    if (w * h * 2 * 3 + 8 + 12 != fs.Length)
                    {
                        isChange = true;
                    }
                }
            }

            if (isChange)
            {
                File.Delete(fileName);
            }
        }
        else
        {
            isChange = true;
        }

        //不修改
        if (!isChange)
            return;

        //修改
        var path = Path.Combine(GlobalDefine.MAP_PATH, mapid.ToString());
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        if (mapid != 0)
        {
            path = Path.Combine(path, PlayerDataHolder.serverNumber.ToString());
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        using (var f = File.Create(fileName))
        {
            //数据标识12字节（MAP+01+00+00+00+00+00+00+00+00）
            var bytes = new byte[] { 0x4D, 0x41, 0x50,
                                          0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            f.Write(bytes, 0, bytes.Length);

            bytes = BitConverter.GetBytes(maxx);
            f.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(maxy);
            f.Write(bytes, 0, bytes.Length);

            // Two zero bytes are written 3·maxx·maxy times. The loop order does not matter because
            // every value is zero. For 100 by 80 that is 24000 writes, giving a 48020-byte file.
            bytes = new byte[2];
            //地表、物件、事件
            for (int k = 0; k < 3; k++)
            {
                //二维数据结构
                for (int i = 0; i < maxx; i++)
                {
                    for (int j = 0; j < maxy; j++)
                    {
                        f.Write(bytes, 0, bytes.Length);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes columns x1 to x2-1 and rows y1 to y2-1 of all three layers into the existing file; a
    /// missing file does nothing. Coordinates are not clamped, and the offsets use the in-memory
    /// width and height, so both must fit the file.
    /// </summary>
    public void SaveMap(int id, int floor, int x1, int y1, int x2, int y2)
    {
        lock (lockObj)
        {
            string fileName = MapManager.GetMapFileNameByFloor(id, PlayerDataHolder.serverNumber, floor);
            if (!File.Exists(fileName))
            {
                return;
            }

            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                void WriteArray(ushort[,] data, int layerIndex, ushort flag)
                {
                    for (int i = y1; i < y2; i++)
                    {
                        // Each row needs one seek, since its cells are consecutive. Example: width
                        // 100, height 80, layer 1, row 5, x1 10 gives 20 + (8000 + 500 + 10)·2 =
                        // 17040.
                        fs.Seek((20 + (width * height * layerIndex + i * width + x1) * 2), SeekOrigin.Begin);
                        for (int j = x1; j < x2; j++)
                        {
                            // The flag is ORed only into the bytes written; memory keeps the
                            // unflagged value. A flag of 0 leaves ground and object values
                            // unchanged.
                            var u16bytes = BitConverter.GetBytes((ushort)(data[j, i] | flag));
                            fs.Write(u16bytes, 0, u16bytes.Length);
                        }
                    }
                }

                //保存地表数据
                WriteArray(tileData, 0, 0);

                //保存物件数据
                WriteArray(objectData, 1, 0);

                //保存事件数据
                WriteArray(eventData, 2, MAP_READ_FLAG | MAP_SEE_FLAG);
            }
        }
    }

    /// <summary>
    /// Example: location (10,10) with range (5,3) gives columns 5 to 15 and rows 7 to 13,
    /// inclusive. LoadWalkableData clamps the edges.
    /// </summary>
    public void LoadPartialWalkableData(Vector2Int location, Vector2Int range)
    {
        int startX = location.x - range.x;
        int startY = location.y - range.y;
        int endX = location.x + range.x;
        int endY = location.y + range.y;

        LoadWalkableData(startX, startY, endX, endY);
    }

    public void LoadFullWalkableData()
    {
        LoadWalkableData(0, 0, width - 1, height - 1);
        // The flag is set only after the pass over the whole map finishes.
        fullWalkableDataIsLoaded = true;
    }

    /// <summary>
    /// Runs two passes over an inclusive, clamped window. The ground layer sets base values, then
    /// objects overwrite their footprints, which can reach cells outside the window.
    /// </summary>
    public void LoadWalkableData(int startX, int startY, int endX, int endY)
    {
        lock (lockObj)
        {
            if (startX < 0)
                startX = 0;
            if (startY < 0)
                startY = 0;
            if (endX >= width)
                endX = width - 1;
            if (endY >= height)
                endY = height - 1;

            for (int y = startY; y <= endY; y++)
            {
                for (int x = startX; x <= endX; x++)
                {
                    // Ground pass. An empty cell becomes E_No. Otherwise the code comes from the
                    // picture info's hit modulo 100, then from the map-info config, and defaults
                    // to E_Fly with an error logged.
                    uint spriteId = MapManager.GetTileNoTbl(tileData[x, y]);
                    if (spriteId == 0)
                    {
                        hitData[x, y] = (byte)MapHit.E_No;
                        continue;
                    }

                    int picHit = (int)MapHit.E_Fly;
                    var picInfo = ExternalAbManager.GetStaticPicInfo(spriteId);

                    if (picInfo.IsValid)
                        picHit = picInfo.hit % 100;
                    else
                    {
                        cfg.Map.MapInfoConfig mapInfoConfig = cfg.ConfigManager.Instance.GetTbMapInfoConfig().GetOrDefault((int)spriteId);
                        if (mapInfoConfig != null)
                        {
                            picHit = mapInfoConfig.Hit;
                        }
                        else
                        {
                            UnityEngine.Debug.LogError($"地块=({x}x{y}){spriteId} 未找着,请联系客服");
                        }
                    }

                    if (hitData[x, y] == (int)MapHit.E_Fly)    //上层如果进行复写，不能进行赋值
                        continue;

                    // Only E_Hit survives the ground pass. Any other code, including E_Fly,
                    // becomes E_No unless the cell already held E_Fly.
                    hitData[x, y] = (byte)(picHit == (int)MapHit.E_Hit ? MapHit.E_Hit : MapHit.E_No);
                }
            }

            for (int y = startY; y <= endY; y++)
            {
                for (int x = startX; x <= endX; x++)
                {
                    // Object pass. A cell with no object turns E_Hit into E_Fly and leaves other
                    // values alone.
                    uint spriteId = MapManager.GetTileNoTbl(objectData[x, y]);
                    if (spriteId == 0)
                    {
                        if (hitData[x, y] == (int)MapHit.E_Hit)
                            hitData[x, y] = (int)MapHit.E_Fly;
                        continue;
                    }

                    var picInfo = ExternalAbManager.GetStaticPicInfo(spriteId);
                    // There is no config fallback here, unlike the ground pass.
                    int hit = picInfo.hit % 100;

                    if (hit == (int)MapHit.E_No)
                    {
                        // The footprint spans atarix columns rightward from x and atariy rows from
                        // y toward row 0, clipped at the map edges. Example: a 2 by 3 object at
                        // (10,20) covers columns 10 and 11, rows 18 to 20.
                        for (int lastRow = y; lastRow > y - picInfo.atariy && lastRow >= 0; lastRow--)
                        {
                            for (int lastCol = x; lastCol < picInfo.atarix + x && lastCol < width; lastCol++)
                            {
                                hitData[lastCol, lastRow] = (int)MapHit.E_No;
                            }
                        }
                    }
                    else if (hit == (int)MapHit.E_Hit)
                    {
                        // An E_Hit object only turns the E_Hit cells under it into E_Fly; E_No
                        // cells stay E_No.
                        for (int lastRow = y; lastRow > y - picInfo.atariy && lastRow >= 0; lastRow--)
                        {
                            for (int lastCol = x; lastCol < picInfo.atarix + x && lastCol < width; lastCol++)
                            {
                                if (hitData[lastCol, lastRow] == (int)MapHit.E_Hit)
                                    hitData[lastCol, lastRow] = (int)MapHit.E_Fly;
                            }
                        }
                    }
                    else if (hit == (int)MapHit.E_Fly)
                    {
                        for (int lastRow = y; lastRow > y - picInfo.atariy && lastRow >= 0; lastRow--)
                        {
                            for (int lastCol = x; lastCol < picInfo.atarix + x && lastCol < width; lastCol++)
                            {
                                // Cells marked E_Fly here are left alone by the ground pass of
                                // later calls.
                                hitData[lastCol, lastRow] = (int)MapHit.E_Fly;
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError($"建筑物={spriteId} 未找着,请联系客服");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies the clamped columns x1 to x2-1 and rows y1 to y2-1 row by row from index 0. The
    /// unused tail of each buffer stays zero after the clear.
    /// </summary>
    public void ReadAreaData(int x1, int y1, int x2, int y2)
    {
        int index = 0;
        System.Array.Clear(checktiles, 0, checktiles.Length);
        System.Array.Clear(checkobjs, 0, checkobjs.Length);
        System.Array.Clear(checkevents, 0, checkevents.Length);

        if (x1 < 0)
            x1 = 0;
        if (y1 < 0)
            y1 = 0;
        if (x2 > width)
            x2 = width;
        if (y2 > height)
            y2 = height;
        for (int i = y1; i < y2; i++)
            for (int j = x1; j < x2; j++)
            {
                checktiles[index] = tileData[j, i];
                checkobjs[index] = objectData[j, i];
                // Keeps the low 12 bits, so SaveMap's two flag bits and the two bits below them
                // are dropped.
                checkevents[index++] = (ushort)(eventData[j, i] & 0xFFF);
            }
    }

    /// <summary>
    /// Any value other than E_No counts as walkable, so E_Hit and E_Fly both give true. Negative
    /// coordinates, or a hitData not yet allocated, throw inside the try and give false.
    /// </summary>
    public bool IsWalkable(Vector2Int location)
    {
        try
        {
            if (location.x >= width)
                return false;
            if (location.y >= height)
                return false;
            return hitData[location.x, location.y] == (int)MapHit.E_No ? false : true;
        }
        catch
        {
        }

        return false;
    }
}
