/*
 * Serializable wave rule: a normal or boss type, an enemy count range and a spawn time range.
 */
using UnityEngine;

[System.Serializable]
public class WaveRule
{
    [System.Serializable]
    public enum WaveType
    {
        Normal,
        Boss
    }

    public WaveType waveType;
    public int minEnemies;
    public int maxEnemies;
    public float minSpawnTime = 1;
    public float maxSpawnTime = 3;
}
