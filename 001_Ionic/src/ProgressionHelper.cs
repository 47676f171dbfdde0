/*
 * Static BigInteger formulas for enemy hitpoints, enemy rewards, upgrade costs, damage and idle
 * income. Each formula turns its float factor into a long scaled by 1,000,000 (10,000 for
 * rewards), multiplies in BigInteger, then divides back, truncating toward zero.
 */
using System.Numerics;
using UnityEngine;

public class ProgressionHelper
{
    public static BigInteger GetNextHitpoints(BigInteger current, BigInteger level, BigInteger baseHp, float c1,
        float c2)
    {
        var c11 = (long) (c1 * 1000000);
        // Scaled reciprocal of c2, so the current term below is effectively current / c2. Example:
        // current 100, level 3, baseHp 10, c1 1.5, c2 2 gives (45,000,000 + 50,000,000) /
        // 1,000,000 = 95 added, returning 195.
        var c22 = (long) (1f / c2 * 1000000);
        var hp = level * baseHp * c11;
        current += (hp + current * c22) / 1000000;
        return current;
    }

    public static BigInteger GetNextEnemyReward(BigInteger current, float multiplier)
    {
        // Rounded up before scaling; reward 200 at 1.5 gives 200 * 15000 / 10000 = 300.
        var c1 = (long) Mathf.CeilToInt(multiplier * 10000f);
        return current * c1 / 10000;
    }

    public static BigInteger GetUpgradeCost(BigInteger current, float multiplier, long numlevels = 1)
    {
        var c2 = (long) (multiplier * 1000000);
        // A single level returns only the next cost. More levels sum the next costs: 100 at ×2
        // over 3 levels is 200 + 400 + 800 = 1400. Zero or fewer returns 0.
        if (numlevels == 1) return current * c2 / 1000000;
        var total = BigInteger.Zero;
        while (numlevels-- > 0)
        {
            current = current * c2 / 1000000;
            total += current;
        }

        return total;
    }
    /// <summary>
    /// Returns the cost after compounding numlevels times, not a sum: 100 at ×2 over 3 levels is
    /// 800. Zero or fewer levels returns current unchanged.
    /// </summary>
    public static BigInteger GetNextUpgradeCost(BigInteger current, float multiplier, long numlevels = 1)
    {
        var c1 = (long) (multiplier * 1000000);
        while (numlevels-- > 0)
            current = current * c1 / 1000000;
        return current;
    }

    public static BigInteger GetNextDamage(BigInteger current, float multiplier, BigInteger baseDamage,
        long numLevels = 1)
    {
        var c1 = (long) (multiplier * 1000000);
        // Each level scales then adds baseDamage: 10 at ×1.5 plus 2 gives 17.
        if (numLevels == 1)
            return current * c1 / 1000000 + baseDamage;
        while (numLevels-- > 0)
            current = current * c1 / 1000000 + baseDamage;

        return current;
    }

    //use to produce a more reasonable progression
    public static BigInteger GetNextIdleIncome(BigInteger current, int percentage)
    {
        var alterantiveIncome = current + current * percentage / 100;
        // Guarantees growth of at least one: current 50 at 1% gives 50 + 0, so 51 is returned.
        current++;
        if (current > alterantiveIncome)
            return current;
        return alterantiveIncome;
    }
}
