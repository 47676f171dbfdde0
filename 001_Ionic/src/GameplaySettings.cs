/*
 * A ScriptableObject asset, created from the GameSettings/GamePlay menu, that holds tuning values
 * for skills, shop, spawning, popups, tap damage and enemies. Four methods turn a level number
 * into enemy hit points, enemy reward, tap damage or upgrade cost. Each starts from a base field
 * and loops over the levels, applying a scaled multiplier and an additive bonus. The arithmetic is
 * done in BigInteger, so high levels do not overflow.
 */
using UnityEngine;
using System.Numerics;


[CreateAssetMenu(fileName = "GameplaySettings", menuName = "GameSettings/GamePlay", order = 1)]
public class GameplaySettings : ScriptableObject
{
    [Header("Skills")]
    public float knockBackDistance;
    public float stunDuration;
    
    [Header("Shop")]
    public long freeCoinsNumKillsReward;
    public long freeCoinsRefillTime;
    
    [Header("Starting Values")]
    public long coins;
    
    [Header("Gameplay")]
    public int maxSpeedMultiplier;
    public int startingChestRequirement;
    public int chestIncrease;
    public int bossLevelFrequency;
    public int gemEnemyFrequency;
    public int enemyWeight;
    public float minSpawnRate;
    public float maxSpawnRate;
    [Range(0.0f, 100.0f)]
    public long percentageLeftoverCoins;
    [Range(0.0f, 100.0f)]
    public float towerSellPercentage;

    [Header("Wave Failed Popup")]
    public long continuePlayingCost;
    public int timeForRestartLevel;

    [Header("Wave Complete Popup")]
    public int timeForNextLevel;

    [Header("Tap Damage")]
    public long baseDamage;
    public long damageBonus;
    public float damageMultiplier;

    [Header("Tap Damage Upgrade")]
    public long damageUpgradeBaseCost;
    public float damageUpgradeMultiplier;
    public long damageUpgradeBonus;

    [Header("Enemies")] 
    public long enemyBaseHp;
    public long enemyBonus;
    public float enemyMultiplier;
    public long bossHpMultiplier;
    public long baseEnemyReward;
    public long enemyRewardBonus;
    public float rewardMultiplier;
    public long bossRewardMultiplier;

    /// <summary>
    /// Level 1 or below returns enemyBaseHp unchanged. Each step multiplies by enemyMultiplier as a
    /// fixed-point value scaled by 100000000, rounds half up using the remainder, then adds
    /// enemyBonus times (i + 1). Here enemyMultiplier is the whole factor, not an amount added to
    /// 1. Example: base 10, multiplier 1.5, bonus 2, level 2: 10 × 150000000 = 1500000000, the
    /// remainder is 0, dividing gives 15, and adding 2 × 2 gives 19.
    /// </summary>
    public BigInteger GetHpValueForLevel(long level)
    {
        BigInteger hpValue = enemyBaseHp;
        
        for (long i = 1; i < level; i++)
        {
            var multipliedHp = (hpValue * (long)(enemyMultiplier * 100000000));
            var remainder = multipliedHp % 100000000;

            multipliedHp /= 100000000;
            multipliedHp += remainder >= 50000000 ? 1 : 0;

            hpValue = multipliedHp;
            hpValue += enemyBonus * (i + 1);
        }
        
        return hpValue;
    }

    public BigInteger GetEnemyReward(long level)
    {
        BigInteger rewardValue = baseEnemyReward ;
        // The factor 1 + rewardMultiplier is scaled by 1000 and truncated to long. Each step then
        // divides by 1000 with BigInteger truncation, so fractions are dropped. Example: base 10,
        // multiplier 0.5, bonus 1, level 3: 10 → 15 + 1 = 16 → 24 + 1 = 25.
        var scaledMultiplier = (long)((1.0f + rewardMultiplier) * 1000);
        while (--level > 0)
        {
            
            rewardValue *= scaledMultiplier;
            rewardValue /= 1000;

            rewardValue += enemyRewardBonus;
        }

        return rewardValue;
    }

    /// <summary>
    /// Uses the same scheme as GetEnemyReward: level − 1 steps of ×(1 + damageMultiplier) at a
    /// scale of 1000, plus damageBonus each step. Level 1 or less returns baseDamage.
    /// </summary>
    public BigInteger GetDamageForLevel(long level)
    {
        BigInteger damage = baseDamage;

        while (--level > 0)
        {
            
            
            damage *= (long)((1.0f + damageMultiplier)*1000);
            damage /= 1000;
            damage += damageBonus;
        }

        return damage;
    }

    public BigInteger GetDamageUpgradeCost(long level)
    {
        BigInteger cost = damageUpgradeBaseCost;
        // This extra decrement makes the loop run level − 2 times, so levels 1 and 2 both cost
        // damageUpgradeBaseCost and level 3 applies one step.
        level--;
        while (--level > 0)
        {
            cost *= ((long)((1.0f + damageUpgradeMultiplier)*1000));
            cost /= 1000;
            cost += damageUpgradeBonus;
        }
        

        return cost;
    }
}
