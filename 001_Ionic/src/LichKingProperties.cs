/*
 * Lich King settings read by LichKingData: allowed deaths including the last one, the revive
 * health percentage, and the revive wait.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LichKingProperties", menuName = "Gameplay/Properties/LichKingProperties", order = 1)]
public class LichKingProperties : EnemyProperties
{
    public int numRevives = 2;
    /// <summary>
    /// Percentage of health on respawn
    /// </summary>
    [Range(0, 100)]
    public int reviveHpPercentage = 50;
    public float reviveTimer = 2.0f;
}
