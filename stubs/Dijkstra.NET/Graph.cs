// Stand-in for the Dijkstra.NET library: a directed graph whose nodes get keys 0, 1, 2... in the
// order they are added, and the Dijkstra search over it.
using System;
using System.Collections.Generic;

namespace Dijkstra.NET.Graph
{
    public interface INode<T, TEdgeCustom>
    {
        uint Key { get; }
        T Item { get; }
    }

    public class Graph<T, TEdgeCustom> where TEdgeCustom : IEquatable<TEdgeCustom>
    {
        internal sealed class Node : INode<T, TEdgeCustom>
        {
            public uint Key { get; set; }
            public T Item { get; set; }
            public readonly List<(Node to, int cost)> Edges = new List<(Node, int)>();
        }

        internal readonly List<Node> m_Nodes = new List<Node>();

        public uint AddNode(T item)
        {
            var node = new Node { Key = (uint)m_Nodes.Count, Item = item };
            m_Nodes.Add(node);
            return node.Key;
        }

        /// <summary>Adds a directed edge; false when either node is missing.</summary>
        public bool Connect(uint from, uint to, int cost, TEdgeCustom custom)
        {
            if (from >= m_Nodes.Count || to >= m_Nodes.Count) return false;
            // The custom value is not stored in this stub; Dijkstra.NET keeps it on the edge.
            m_Nodes[(int)from].Edges.Add((m_Nodes[(int)to], cost));
            return true;
        }

        public INode<T, TEdgeCustom> this[uint node] => node < m_Nodes.Count ? m_Nodes[(int)node] : throw new KeyNotFoundException("no node " + node);
    }
}

namespace Dijkstra.NET.ShortestPath
{
    using Dijkstra.NET.Graph;

    public class ShortestPathResult
    {
        private readonly List<uint> m_Path;

        internal ShortestPathResult(List<uint> path, int distance)
        {
            m_Path = path;
            Distance = distance;
        }

        public int Distance { get; }
        public bool IsFounded => m_Path != null;
        public IEnumerable<uint> GetPath() => m_Path ?? new List<uint>();
    }

    public static class ShortestPathExtensions
    {
        public static ShortestPathResult Dijkstra<T, TEdgeCustom>(this Graph<T, TEdgeCustom> graph, uint from, uint to)
            where TEdgeCustom : IEquatable<TEdgeCustom>
        {
            int n = graph.m_Nodes.Count;
            if (from >= n || to >= n) return new ShortestPathResult(null, 0);
            var dist = new int[n];
            var prev = new int[n];
            for (int i = 0; i < n; i++) dist[i] = int.MaxValue;
            dist[from] = 0;
            prev[from] = -1;
            var queue = new SortedSet<(int dist, uint key)> { (0, from) };
            while (queue.Count > 0)
            {
                var (d, key) = queue.Min;
                queue.Remove(queue.Min);
                if (key == to) break;
                foreach (var (node, cost) in graph.m_Nodes[(int)key].Edges)
                {
                    int nd = d + cost;
                    if (nd >= dist[node.Key]) continue;
                    queue.Remove((dist[node.Key], node.Key));
                    dist[node.Key] = nd;
                    prev[node.Key] = (int)key;
                    queue.Add((nd, node.Key));
                }
            }
            if (dist[to] == int.MaxValue) return new ShortestPathResult(null, 0);
            var path = new List<uint>();
            for (int k = (int)to; k != -1; k = prev[k]) path.Insert(0, (uint)k);
            return new ShortestPathResult(path, dist[to]);
        }
    }
}
