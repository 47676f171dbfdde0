using UnityEngine;

[CreateAssetMenu(fileName = "VampireProperties", menuName = "Gameplay/Properties/VampireProperties", order = 1)]
public class VampireProperties : EnemyProperties
{
    /// <summary>
    /// How many percentage of HP is regen every second. Ex: 5 = 5% per sec
    /// </summary>
    [Range(0, 100)]
    public int hpRegenPercentPerSec = 5;

    /// <summary>
    /// After taking damage, the enemy stops regenerating for regenDelay seconds
    /// </summary>
    public float regenDelay = 0.3f;
}
