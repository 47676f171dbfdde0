/*
 * Asset listing projectile prefabs. GetPrefab scans them in order and returns the first whose
 * ProjectileController id equals the data's id, or null when none matches, so each prefab needs
 * that component.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ProjectileCollection", menuName = "Gameplay/Collection/ProjectileCollection", order = 1)]
public class ProjectileCollection : ScriptableObject
{
    public List<GameObject> projectilePrefabs = new List<GameObject>();


    public GameObject GetPrefab(ProjectileData data)
    {
        for (int i = 0; i < projectilePrefabs.Count; i++)
        {
            if (projectilePrefabs[i].GetComponent<ProjectileController>().id == data.properties.id)
                return projectilePrefabs[i];
        }
        return null;
    }

}
