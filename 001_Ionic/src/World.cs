/*
 * Serializable world data. World just lists levels, while the WorldData asset adds a name, price
 * and prefab, plus default assets of each type a Level holds.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class World
{
    public List<Level> levels;
}

[CreateAssetMenu(fileName = "WorldData", menuName = "Gameplay/WorldData", order = 1)]
public class WorldData : ScriptableObject
{
    public string worldName;
    public long worldPrice;
    public GameObject worldPrefab;
    public List<Level> levels;

    /// <summary>
    /// These defaults mirror Level's fields one for one, except LevelData and bossKillsRequired.
    /// </summary>
    public GameplayData defaultGameplayData;
    public EnemyCollection defaultEnemyCollection;
    public TowerCollection defaultTowerCollection;
    public ProjectileCollection defaultProjectileCollection;
    public VisualsCollection defaultVisualsCollection;
    public WaveData defaultWaveData;
    public PricingData defaultPricingData;
    public TapDamageProperties defaultTapDamageProperties;
}
