using System;

/// <summary>A cell on a floor; default(MapPoint) is the invalid point.</summary>
public struct MapPoint : IEquatable<MapPoint>
{
    public ushort mapIndex;
    public ushort x;
    public ushort y;

    public MapPoint(ushort mapIndex, ushort x, ushort y)
    {
        this.mapIndex = mapIndex;
        this.x = x;
        this.y = y;
    }

    public bool IsValid()
    {
        return mapIndex != 0;
    }

    public bool Equals(MapPoint other)
    {
        return mapIndex == other.mapIndex && x == other.x && y == other.y;
    }

    public override bool Equals(object obj)
    {
        return obj is MapPoint p && Equals(p);
    }

    public override int GetHashCode()
    {
        return mapIndex << 16 ^ x << 8 ^ y;
    }

    public override string ToString()
    {
        return $"{mapIndex}({x},{y})";
    }
}

public enum MapNpcType
{
    None,
    Talk,
    Enemy
}

public enum EMapTileType
{
    MapTile,
    BuildObj
}

/// <summary>The event codes of a map file's event layer (low 12 bits), as the server knows them.</summary>
public enum MapEventType
{
    None = 0,
    NPC = 1,
    Enemy = 2,
    Warp = 3,
    WarpHouse = 4,
    WarpObject = 5,
    RoomIn = 6,
    WarpMorning = 7,
    WarpNoon = 8,
    WarpNight = 9
}

/// <summary>Walk value of a cell; after the object pass only E_Fly cells can be walked on.</summary>
public enum MapHit
{
    E_No = 0,
    E_Hit = 1,
    E_Fly = 2
}

/// <summary>Sorting layers and physics layers of the map objects.</summary>
public static class GlobalDefineHotfix
{
    public static string TileSortLayer = "Tile";
    public static string DefaultSortLayer = "Default";
    public static int DefaultLayer = 0;
    public static int BuildingLayer = 8;
}

/// <summary>
/// Grid A*: cells of value 2 are open, anything else closed; steps go to the 8 neighbours at cost 1,
/// not across a closed corner. Searches may run on several threads at once.
/// </summary>
public class FastAStar
{
    public struct Result
    {
        public int distance;
        public System.Collections.Generic.List<UnityEngine.Vector2Int> path;
    }

    private byte[,] m_Grid;
    private int m_Width, m_Height;

    public void InitializePathfinder(int width, int height, byte[,] grid)
    {
        var copy = new byte[width, height];
        Array.Copy(grid, copy, grid.Length);
        m_Width = width;
        m_Height = height;
        m_Grid = copy;
    }

    public void RefreshNode(UnityEngine.Vector2Int location, byte value)
    {
        if (m_Grid != null && location.x >= 0 && location.y >= 0 && location.x < m_Width && location.y < m_Height)
            m_Grid[location.x, location.y] = value;
    }

    private bool Open(int x, int y)
    {
        return x >= 0 && y >= 0 && x < m_Width && y < m_Height && m_Grid[x, y] == 2;
    }

    /// <summary>The path runs from the start to the end cell; distance is its number of steps, 0 when there is none.</summary>
    public Result FindPath(int sx, int sy, int ex, int ey)
    {
        var result = new Result { path = new System.Collections.Generic.List<UnityEngine.Vector2Int>() };
        if (m_Grid == null || !Open(sx, sy) || !Open(ex, ey) || sx == ex && sy == ey)
            return result;
        var cost = new int[m_Width, m_Height];
        var from = new int[m_Width, m_Height];
        var open = new System.Collections.Generic.SortedSet<(int f, int x, int y)>();
        cost[sx, sy] = 1;
        open.Add((Heuristic(sx, sy, ex, ey), sx, sy));
        while (open.Count > 0)
        {
            var (_, x, y) = open.Min;
            open.Remove(open.Min);
            if (x == ex && y == ey)
                break;
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    int nx = x + dx, ny = y + dy;
                    if (dx == 0 && dy == 0 || !Open(nx, ny) || dx != 0 && dy != 0 && (!Open(x + dx, y) || !Open(x, y + dy)))
                        continue;
                    int c = cost[x, y] + 1;
                    if (cost[nx, ny] != 0 && cost[nx, ny] <= c)
                        continue;
                    if (cost[nx, ny] != 0)
                        open.Remove((cost[nx, ny] - 1 + Heuristic(nx, ny, ex, ey), nx, ny));
                    cost[nx, ny] = c;
                    from[nx, ny] = y * m_Width + x;
                    open.Add((c - 1 + Heuristic(nx, ny, ex, ey), nx, ny));
                }
            }
        }
        if (cost[ex, ey] == 0)
            return result;
        for (int x = ex, y = ey; ; )
        {
            result.path.Insert(0, new UnityEngine.Vector2Int(x, y));
            if (x == sx && y == sy)
                break;
            int f = from[x, y];
            x = f % m_Width;
            y = f / m_Width;
        }
        result.distance = cost[ex, ey] - 1;
        return result;
    }

    private static int Heuristic(int x, int y, int ex, int ey)
    {
        return Math.Max(Math.Abs(ex - x), Math.Abs(ey - y));
    }
}
