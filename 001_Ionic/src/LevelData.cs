/*
 * Asset for one level, holding its spawners, tower slots, scene name, and two camera sizes and
 * positions, one set of which is marked intro.
 */
using TMPro;
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu( fileName ="LevelData", menuName = "Gameplay/LevelData", order  = 1 )]
public class LevelData : ScriptableObject {

	[HideInInspector]
	public string levelId = "none";
	public List<SpawnerData> spawners;
	public List<TowerSlotData> towerSlots;
	public float cameraSize;
	public Vector3 cameraPosition;
	public float introCameraSize;
	public Vector3 introCameraPosition;
	public string sceneName;

	public TowerSlotData GetTowerSlot (int id)
	{
		// Linear search that returns the first slot with this id, or null if none matches.
		for (int i = 0; i < towerSlots.Count; i++)
		{
			if(towerSlots[i].id == id)
			{
				return towerSlots[i];
			}
		}
		return null;
	}
}
