using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pool per prefab. The limited pools are separate and cap how many instances are shown at once.
/// </summary>
public static class PoolManager
{
    const int limitedPoolSize = 10;

    static Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();
    static Dictionary<GameObject, ObjectPool> limitedPools = new Dictionary<GameObject, ObjectPool>();

    public static ObjectPool GetPool(GameObject prefab)
    {
        return GetPool(pools, prefab, 0);
    }

    public static ObjectPool GetLimitedPool(GameObject prefab)
    {
        return GetPool(limitedPools, prefab, limitedPoolSize);
    }

    static ObjectPool GetPool(Dictionary<GameObject, ObjectPool> table, GameObject prefab, int limit)
    {
        ObjectPool pool;
        if (!table.TryGetValue(prefab, out pool))
        {
            pool = new ObjectPool(prefab, limit);
            table[prefab] = pool;
        }
        return pool;
    }
}
