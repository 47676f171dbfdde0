/*
 * Maps a tower id to its prefab by scanning towerPrefabs for the first entry whose TowerController
 * carries that id, and returns null when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TowerCollection", menuName = "Gameplay/Collection/TowerCollection", order = 1)]
public class TowerCollection : ScriptableObject
{
    public List<GameObject> towerPrefabs;

    public GameObject GetPrefab(TowerData data)
    {
        return GetPrefab(data.id);
    }
    
    public GameObject GetPrefab(TowerId id)
    {
        for (int i = 0; i < towerPrefabs.Count; i++)
        {
            if (towerPrefabs[i].GetComponent<TowerController>().id == id)
            {
                return towerPrefabs[i];
            }
        }

        return null;
    }
    
}
