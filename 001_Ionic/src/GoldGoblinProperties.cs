/*
 * Enemy asset with a coin drop percentage, limited to 0–100 in the inspector and defaulting to 10.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GoldGoblinProperties", menuName = "Gameplay/Properties/GoldGoblinProperties", order = 1)]
public class GoldGoblinProperties : EnemyProperties
{
    [Range(0, 100)]
    public int coinPercentageDrop = 10;
}
