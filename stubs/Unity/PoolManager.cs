// Stand-in for the PathologicalGames PoolManager plug-in: named spawn pools that clone their prefabs
// and keep despawned instances for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict : Dictionary<string, SpawnPool>
    {
        public SpawnPool Create(string poolName)
        {
            SpawnPool pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
            pool.poolName = poolName;
            this[poolName] = pool;
            return pool;
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;
        public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
        private readonly Dictionary<string, Stack<Transform>> m_Idle = new Dictionary<string, Stack<Transform>>();

        public Transform Spawn(string prefabName, Transform parent)
        {
            Transform inst = m_Idle.TryGetValue(prefabName, out Stack<Transform> idle) && idle.Count > 0
                ? idle.Pop() : Instantiate(prefabs[prefabName].gameObject, parent).transform;
            inst.SetParent(parent, false);
            inst.gameObject.SetActive(true);
            return inst;
        }

        public void Despawn(Transform instance, Transform parent)
        {
            instance.gameObject.SetActive(false);
            instance.SetParent(parent, false);
            if (!m_Idle.TryGetValue(instance.name, out Stack<Transform> idle)) m_Idle[instance.name] = idle = new Stack<Transform>();
            idle.Push(instance);
        }
    }
}
