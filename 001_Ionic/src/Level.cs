/*
 * Serializable bundle of the data assets one level uses, plus the boss kills it requires.
 * WorldData lists these and holds defaults of the same asset types.
 */
using UnityEngine;

[System.Serializable]

public class Level
{
    public LevelData level;
    public long bossKillsRequired;
    public GameplayData gameplayData;
    public EnemyCollection enemyCollection;
    public TowerCollection towerCollection;
    public ProjectileCollection projectileCollection;
    public VisualsCollection visualsCollection;
    public WaveData waveData;
    public PricingData pricingData;
    public TapDamageProperties tapDamageProperties;
}
