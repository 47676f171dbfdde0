/*
 * Defines a ScriptableObject asset of tunable balance values, created from the editor's asset menu
 * under Progression/values, where each field's initializer is only the default that an asset
 * instance can override.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "progression",menuName = "Progression/values",order = 1)]
public class Progression : ScriptableObject
{
    public string setName = "basic Values";
    public long baseDamage = 1;
    public float baseEnemyHp = 20;
    public float baseEnemyReward = 10;
    public float baseDamageUpgradeCost = 200;
    public float damageBonus = 1;
    public float damageMultiplier = 0.03f;
    public float towerSellPercentage = 0.2f;
    public long bossMultiplier = 20;
    /// <summary>
    /// These fields count whole seconds, so 7200 is two hours and 600 is ten minutes.
    /// </summary>
    public long secondsForFreeTower = 7200;
    public long secondsForAdUpgrade = 600;
    public long  secondsForMoneyUpgrade = 1200;
    public long moneyRewardMultiplier = 20;
    public long idleIncomeSecondsCap = 7200;
    public long idleIncomeSecondsMin = 600;
    public long gemSpawnKillFrequency = 100;
    public long enemyDefaultWeight = 10;
}
