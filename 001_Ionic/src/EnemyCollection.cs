/*
 * An editor-created asset of enemy prefabs. GetPrefab searches them linearly by the id on each
 * prefab's EnemyController and returns null when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyCollection", menuName = "Gameplay/Collection/EnemyCollection", order = 1)]
public class EnemyCollection : ScriptableObject
{
    public List<GameObject> enemyPrefabs;

    public GameObject GetPrefab(EnemyId id)
    {
        for (int i = 0; i < enemyPrefabs.Count; i++)
        {
            if(enemyPrefabs[i].GetComponent<EnemyController>().id == id)
            {
                // When ids repeat, the first match wins.
                return enemyPrefabs[i];
            }
        }
        return null;
    }

    public GameObject GetPrefab(EnemyData data)
    {
        return GetPrefab(data.id);
    }
}
