using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instances of one prefab. A limited pool keeps at most limit instances out at once and hands out
/// the oldest one again when all are in use.
/// </summary>
public class ObjectPool
{
    GameObject prefab;
    int limit;
    List<GameObject> free = new List<GameObject>();
    List<GameObject> inUse = new List<GameObject>();

    public ObjectPool(GameObject prefab, int limit = 0)
    {
        this.prefab = prefab;
        this.limit = limit;
    }

    public GameObject GetObject()
    {
        // Instances destroyed with their scene are dropped.
        free.RemoveAll(o => o == null);
        inUse.RemoveAll(o => o == null);

        GameObject instance;
        if (free.Count > 0)
        {
            instance = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
        }
        else if (limit > 0 && inUse.Count >= limit)
        {
            instance = inUse[0];
            inUse.RemoveAt(0);
            instance.SetActive(false);
        }
        else
        {
            instance = Object.Instantiate(prefab);
        }

        instance.SetActive(true);
        if (limit > 0)
        {
            inUse.Add(instance);
        }
        return instance;
    }

    public void ReturnObject(GameObject instance)
    {
        if (instance == null || free.Contains(instance))
        {
            return;
        }
        inUse.Remove(instance);
        instance.SetActive(false);
        free.Add(instance);
    }
}
