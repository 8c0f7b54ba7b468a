/*
 * Finds routes between points that can be on different maps. A graph of points joined by warp
 * links and weighted edges is read from a binary file whenever graphDataPath is set. Each search
 * first rebuilds that graph from the stored edge lists. It adds temporary edges from the start to
 * every warp point leaving its map, using the current map's A*, and from every arrival point on
 * the destination map to the end, using an A* grid loaded from that map's file. Dijkstra then
 * picks the cheapest chain. The warp list is static, so every instance and the static queries see
 * the graph loaded last.
 */
using Dijkstra.NET.Graph;
using Dijkstra.NET.ShortestPath;
using Hotfix;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UniRx;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// One directed warp link, built from each unweighted edge in the graph file.
/// </summary>
public struct MapWarpInfo
{
    public MapPoint from;
    public MapPoint to;

    public bool IsValid()
    {
        return from.IsValid() && to.IsValid();
    }
}

/// <summary>
/// 寻路系统
/// </summary>
public class PathFinder
{

    /// <summary>
    /// Every entry is on map 1000. Loading keeps the node keys of those present in the graph, a
    /// cross-map search links the start to each of them at a fixed cost of 10, and the ones on the
    /// destination map are added as possible arrival points.
    /// </summary>
    public static MapPoint[] recordPoints { get; } = new MapPoint[]
    {
        new MapPoint(1000, 141, 148),  //岗哨站
        new MapPoint(1000, 63, 79),    //铁卫原点
        new MapPoint(1000, 242, 100),  //光之塔
        new MapPoint(1000, 72, 123),   //绿舟
        new MapPoint(1000, 162, 130),  //黑曜石共鸣点
        new MapPoint(1000, 233, 78),   //亡灵湖
    };

    /// <summary>
    /// Read only by isBigMap.
    /// </summary>
    public static int[] bigMapIndex = new int[] { 100, 300, 400, 30001, 30002, 33298,33000, 43000 };


    private string m_GraphDataPath;
    public string graphDataPath
    {
        get => m_GraphDataPath;
        set
        {
            m_GraphDataPath = value;
            // Setting the path reloads at once. If the file does not exist, m_Graph becomes null
            // and every search returns an empty list.
            LoadGraph();
        }
    }

    /// <summary>
    /// A copy of one edge from the file, kept so RestoreGraph can rebuild the graph without
    /// rereading the file.
    /// </summary>
    private struct EdgeInfo
    {
        public uint from;
        public uint to;
        public int distance;
    }

    #region 寻路实现
    private Graph<MapPoint, int> m_Graph;
    /// <summary>
    /// Maps each point to the node key AddNode returned. RestoreGraph re-adds nodes by enumerating
    /// these keys, so the rebuilt keys match the stored edge endpoints only if the keys come out in
    /// insertion order and the file held no duplicate points.
    /// </summary>
    private Dictionary<MapPoint, uint> m_NodeIndexDic = new Dictionary<MapPoint, uint>();
    /// <summary>
    /// Edges with weight 1; each one also appears as a warp in s_MapWarpInfos.
    /// </summary>
    private List<EdgeInfo> m_SingleEdges = new List<EdgeInfo>();
    private List<EdgeInfo> m_DoubleEdges = new List<EdgeInfo>();
    private List<uint> m_RecordPointIndexs = new List<uint>();  //记忆点

    /// <summary>
    /// Both are reused across searches and reloaded for the destination map on every cross-map
    /// search.
    /// </summary>
    private FastAStar m_EndPointMapAStar = new FastAStar();
    private MapData m_EndPointMapData = new MapData();
    /// <summary>
    /// The subscription of the newest async request, which is disposed when another request starts.
    /// </summary>
    private IDisposable m_LastGenerateAction;

    public PathFinder()
    {

    }

    /// <summary>
    /// The file holds an int32 node count, then three uint16 per node (map index, x, y). Next comes
    /// an int32 count of unweighted edges with two uint16 each (from, to). Last comes an int32
    /// count of weighted edges with three uint16 each (from, to, distance). Edge endpoints are the
    /// node keys produced while reading the nodes.
    /// </summary>
    private bool LoadGraph()
    {
        m_Graph = null;
        if (!File.Exists(graphDataPath))
        {
            return false;
        }
        m_Graph = new Graph<MapPoint, int>();

        // The warp list is static, so clearing it here also clears it for every other instance.
        s_MapWarpInfos.Clear();
        m_NodeIndexDic.Clear();
        m_SingleEdges.Clear();
        m_DoubleEdges.Clear();
        m_RecordPointIndexs.Clear();
        using (BinaryReader reader = new BinaryReader(File.OpenRead(m_GraphDataPath)))
        {
            //1、图节点数据
            int nodeCount = reader.ReadInt32();
            for (ushort n = 0; n < nodeCount; n++)
            {
                MapPoint point = new MapPoint();
                point.mapIndex = reader.ReadUInt16();
                point.x = reader.ReadUInt16();
                point.y = reader.ReadUInt16();
                var nodeIndex = m_Graph.AddNode(point);
                m_NodeIndexDic[point] = nodeIndex;
            }

            //2、无权值边数据
            int singleCount = reader.ReadInt32();
            for (ushort n = 0; n < singleCount; n++)
            {
                ushort from = reader.ReadUInt16();
                ushort to = reader.ReadUInt16();
                m_SingleEdges.Add(new EdgeInfo() { from = from, to = to, distance = 1 });
                // If either endpoint cannot be looked up, the pair is logged and no warp info is
                // kept, but the edge is still connected below.
                try
                {
                    s_MapWarpInfos.Add(new MapWarpInfo() { from = m_Graph[from].Item, to = m_Graph[to].Item});
                }
                catch
                {
                    Debug.LogError($"from {from}  to {to}");
                }
                // Connect adds the edge from from to to only; a two-way link needs two entries in
                // the file.
                m_Graph.Connect(from, to, 1, 0);
            }

            //3、有权值边数据
            int doubleCount = reader.ReadInt32();
            for (ushort n = 0; n < doubleCount; n++)
            {
                ushort from = reader.ReadUInt16();
                ushort to = reader.ReadUInt16();
                ushort distance = reader.ReadUInt16();
                m_DoubleEdges.Add(new EdgeInfo() { from = from, to = to, distance = distance });
                m_Graph.Connect(from, to, distance, 0);
            }
        }

        foreach (var pointA in recordPoints)    //添加记忆点
        {
            // Record points not found in the graph are skipped and cannot be reached through the
            // fixed-cost edges.
            if (m_NodeIndexDic.TryGetValue(pointA, out uint locA))
            {
                m_RecordPointIndexs.Add(locA);
            }
        }

        return true;
    }

    private void RestoreGraph()
    {
        // Each search adds a temporary start node, end node and edges, so starting from a fresh
        // copy of the file graph stops one search's edges from leaking into the next.
        m_Graph = new Graph<MapPoint, int>();
        foreach (var item in m_NodeIndexDic.Keys)
        {
            m_Graph.AddNode(item);
        }
        foreach (var item in m_SingleEdges)
        {
            m_Graph.Connect(item.from, item.to, item.distance, 0);
        }
        foreach (var item in m_DoubleEdges)
        {
            m_Graph.Connect(item.from, item.to, item.distance, 0);
        }
    }

    /// <summary>
    /// Returns an empty list if either point is invalid, no graph is loaded or no route exists.
    /// One search runs at a time, since each rebuilds the shared graph.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public List<MapPoint> GeneratePath(MapPoint sp, MapPoint ep)
    {
        var stopwatch = new Stopwatch();
        stopwatch.Start();
        var pos_List = new List<MapPoint>();

        if (!sp.IsValid() || !ep.IsValid())
        {
            return pos_List;
        }

        if (m_Graph == null)
            return pos_List;

        RestoreGraph();

        //1、获取起点地图的跳转点
        List<MapPoint> warpPoints = GetWarpPointsByMapIndex_From(sp.mapIndex);

        // Start and end are always added as new nodes, even when they equal a point already in the
        // graph.
        uint sourceLoc = m_Graph.AddNode(sp);
        uint endLoc = m_Graph.AddNode(ep);

        bool sameMap = false;
        MonoSingleton<MapManager>.instance.SetCurrentWarpPointsWalkable(true);

        if (sp.mapIndex == ep.mapIndex)
        {
            // Uses MapManager's current A*, so the start is expected to be on the map held there.
            // A distance above 0 means a walkable route was found.
            var spR = MonoSingleton<MapManager>.instance.AStar.FindPath((int)sp.x, (int)sp.y, (int)ep.x, (int)ep.y);
            if(spR.distance > 0)
            {
                sameMap = true;
                m_Graph.Connect(sourceLoc, endLoc, spR.distance, 0);
            }
            else if(sp.Equals(ep)) //起点和终点一样
            {
                // sameMap stays false in this case, so the cross-map edges are still added next to
                // this weight-1 edge.
                m_Graph.Connect(sourceLoc, endLoc, 1, 0);
            }
        }
        
        // This is also reached when both points share a map but A* found no route and they differ,
        // so the route may then leave the map and come back.
        if(!sameMap)
        {
            foreach (var loc in m_RecordPointIndexs)
            {
                m_Graph.Connect(sourceLoc, loc, 10, 0);
            }
            foreach (var item in warpPoints)
            {
                var spP = MonoSingleton<MapManager>.instance.AStar.FindPath((int)sp.x, (int)sp.y, (int)item.x, (int)item.y);
                if (spP.distance > 0)
                {
                    // Warp points come from s_MapWarpInfos, which holds only points read as graph
                    // nodes, so this lookup finds a key.
                    uint loc = m_NodeIndexDic[item];
                    m_Graph.Connect(sourceLoc, loc, spP.distance, 0);
                }
                else if (sp.Equals(item))
                {
                    uint loc = m_NodeIndexDic[item];
                    m_Graph.Connect(sourceLoc, loc, 1, 0);
                }
            }
            // Reads the destination map's floor-0 file for the current server number and builds a
            // fresh A* grid on it for the searches from the arrival points.
            m_EndPointMapData.LoadFromFile(false, MapManager.GetMapFileNameByFloor(0,PlayerDataHolder.serverNumber, ep.mapIndex), 0, 0, 0);
            m_EndPointMapData.LoadFullWalkableData();
            m_EndPointMapAStar.InitializePathfinder(m_EndPointMapData.width, m_EndPointMapData.height, m_EndPointMapData.hitData);

            //2、添加终点地图跳转点到终点的临时边
            List<MapPoint> endWarpPoints = GetWarpPointsByMapIndex_To(ep.mapIndex);

            foreach (var item in endWarpPoints)
            {
                var spP = m_EndPointMapAStar.FindPath((int)item.x, (int)item.y, (int)ep.x, (int)ep.y);
                if (spP.distance > 0)
                {
                    uint loc = m_NodeIndexDic[item];
                    m_Graph.Connect(loc, endLoc, spP.distance, 0);
                }
                else if (ep.Equals(item)) //跳转点和终点一样
                {
                    uint loc = m_NodeIndexDic[item];
                    m_Graph.Connect(loc, endLoc, 1, 0);
                }
            }
        }

        //3、Dijkstra Shortest Distance
        ShortestPathResult sp_Result = m_Graph.Dijkstra(sourceLoc, endLoc);

        //4、Record the Path          
        if (sp_Result.IsFounded)
        {
            // GetPath yields node keys from start to end. For a start on map A, one warp link from
            // A to B, and an end on B, the result is [start, warp exit on A, warp arrival on B,
            // end].
            var path_List = sp_Result.GetPath();

            foreach (var item in path_List)
            {
                pos_List.Add(m_Graph[item].Item);
            }

            return pos_List;
        }

        return pos_List;
    }

    /// <summary>
    /// 异步寻路，完成后在主线程回调
    /// </summary>
    /// <param name="beginPoint"></param>
    /// <param name="endPoint"></param>
    /// <param name="onGenerated"></param>
    public void GeneratePathAsync(MapPoint beginPoint, MapPoint endPoint, Action<List<MapPoint>> onGenerated)
    {
        // Only the newest request delivers; disposing the earlier one drops its callback. A search
        // that fails delivers no route.
        m_LastGenerateAction?.Dispose();
        // Observable.Start runs the search off the main thread. GeneratePath is Synchronized, so
        // overlapping requests wait for each other and do not run at the same time.
        m_LastGenerateAction = Observable.Start(() =>
        {
            return GeneratePath(beginPoint, endPoint);
        }).ObserveOnMainThread().Subscribe((path) =>
        {
            onGenerated?.Invoke(path);
        }, (ex) => { onGenerated?.Invoke(new List<MapPoint>()); });
    }

    /// <summary>
    /// 查找图中从对应地图出发的跳转点
    /// </summary>
    /// <param name="mapIndex"></param>
    /// <returns></returns>
    private List<MapPoint> GetWarpPointsByMapIndex_From(int mapIndex)
    {
        // Collects the exit point of every warp link whose source is on this map.
        var retMapPoints = new List<MapPoint>();
        foreach (var warpInfo in s_MapWarpInfos)
        {
            if (warpInfo.from.mapIndex == mapIndex)
            {
                retMapPoints.Add(warpInfo.from);
            }
        }
        return retMapPoints;
    }

    private List<MapPoint> GetWarpPointsByMapIndex_To(int mapIndex)
    {
        // Collects the arrival point of every warp link that lands on this map, then the record
        // points on it.
        var retMapPoints = new List<MapPoint>();
        foreach (var warpInfo in s_MapWarpInfos)
        {
            if (warpInfo.to.mapIndex == mapIndex)
            {
                retMapPoints.Add(warpInfo.to);
            }
        }

        // Only record points that the graph holds can end a route.
        foreach (var mapPoint in recordPoints)
        {
            if (mapPoint.mapIndex == mapIndex && m_NodeIndexDic.ContainsKey(mapPoint))
            {
                retMapPoints.Add(mapPoint);
            }
        }
        return retMapPoints;
    }

    #endregion

    #region 静态方法
    /// <summary>
    /// Returns the position of the matching entry in recordPoints, or -1 if there is none. For
    /// example, (1000, 63, 79) gives 1.
    /// </summary>
    public static int GetRecordPointIndex(MapPoint mapPoint)
    {
        for(int i=0;i < recordPoints.Length;i++)
        {
            if(recordPoints[i].Equals(mapPoint))
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// 是否可以从一个地方传送到另一个地方
    /// </summary>
    /// <param name="A"></param>
    /// <param name="B"></param>
    /// <returns></returns>
    public static bool CanWarpFromAToB(MapPoint A, MapPoint B)
    {
        // List.Find returns a default MapWarpInfo when no link matches, so a miss depends on
        // IsValid of that default. The answer reflects the graph loaded last by any instance and
        // is false while the list is empty.
        if(s_MapWarpInfos.Find(info=>(info.from.Equals(A) && info.to.Equals(B))).IsValid())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Filled by LoadGraph and shared by all instances and the static queries.
    /// </summary>
    private static List<MapWarpInfo> s_MapWarpInfos = new List<MapWarpInfo>();
    #endregion

    /// <summary>
    /// 检测地图是否为大地图
    /// </summary>
    /// <param name="mapIndex"></param>
    /// <returns></returns>
    public bool isBigMap(int mapIndex)
    {
        // Linear scan of bigMapIndex, comparing exact values.
        for(int i =0;i<bigMapIndex.Length;i++)
        {
            if(bigMapIndex[i] == mapIndex)
            {
                return true;
            }
        }
        return false;
    }
}
