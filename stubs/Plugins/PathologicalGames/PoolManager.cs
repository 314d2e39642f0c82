// Stand-in for PathologicalGames' PoolManager: PoolManager.Pools["Pool"].prefabs["Name"] is the prefab built from
// the layout file src/Assets/Prefabs/Pool/Name.txt (see PrefabLoader for the format). Spawning is not used by
// the scripts: they copy the prefab with NGUITools.AddChild.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key]
        {
            get
            {
                SpawnPool p;
                if (!pools.TryGetValue(key, out p)) pools[key] = p = new SpawnPool(key);
                return p;
            }
        }
    }

    public class SpawnPool
    {
        public readonly string poolName;
        public readonly PrefabsDict prefabs;

        public SpawnPool(string name)
        {
            poolName = name;
            prefabs = new PrefabsDict(name);
        }
    }

    public class PrefabsDict
    {
        readonly string pool;
        readonly Dictionary<string, Transform> loaded = new Dictionary<string, Transform>();

        public PrefabsDict(string pool) { this.pool = pool; }

        public Transform this[string name]
        {
            get
            {
                Transform t;
                if (!loaded.TryGetValue(name, out t) || t == null)
                    loaded[name] = t = PrefabLoader.Load(pool, name).transform;
                return t;
            }
        }
    }
}
