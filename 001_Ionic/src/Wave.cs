/*
 * Describes a wave through its rule list and current rule index. IsBoss reports whether the
 * current rule is a boss rule. WaveStats is a serializable record of one wave's kills, boss state,
 * failures and reward.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;


public class Wave
{
    public int killsRequired;

    public WaveRule.WaveType type;
    public int waveNumber;
    public int ruleNumber;
    public List<WaveRule> rules;


    public bool IsBoss()
    {
        // Returns true when the rule type is Boss.
        return rules[ruleNumber].waveType == WaveRule.WaveType.Boss ? true : false;
    }
}

[System.Serializable]
public class WaveStats
{
    public int numKilled;
    public bool bossSpawned;
    public string bossName;
    public int numFails;
    public BigInteger reward;
}
