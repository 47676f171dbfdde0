/*
 * Holds designer-tuned gameplay numbers in one ScriptableObject asset made from the Gameplay menu.
 * It covers quests, level bonuses with their unlock waves and prices, boss rewards, starting
 * currencies, idle-income timing, the tower range cap, enemy damage texts and booster data. Other
 * code reads these values through the settings reference, as LevelBonusManager does with
 * bonusWaveUnlock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Numerics;

[CreateAssetMenu(fileName = "GlobalSettings", menuName = "Gameplay/GlobalSettings", order = 1)]
public class GlobalSettings : ScriptableObject
{
    public QuestCollection quests;

    [Header("Bonuses")] public LevelBonusCollection bonuses;
    /// <summary>
    /// LevelBonusManager.CheckAndActivateBonus reads indices 0 to 2, one wave threshold per bonus
    /// slot, so this list needs at least three entries.
    /// </summary>
    public List<int> bonusWaveUnlock = new List<int> {100, 200, 300};
    public List<int> bonusBuyPrices = new List<int> {100, 200, 300};
    public int bonusRerollPrice = 200;
    public int bossRubyReward = 10;
    public int tapsForBossKill = 500;
    public float bossSpeedMultiplier = 0.5f;

    public long defaultCoins = 2000;
    public long defaultRubies = 300;

    [Range(0, 100)]
    public int spareChangePercentage = 10;

    public long continueBaseCost = 10;

    public float levelUnlockToastDuration = 5f;
    
    [Header("Idle Income")]
    public int minSecondsForIdleIncomePopup = 20;
    public int idleIncomeSecondsForCollect = 300;
    public int idleIncomeUpdatePercentage = 1;
    public int idleIncomeTimeCap = 86400;

    [Range(0,100)]
    public int idleIncomePercentageAfterTimeCap = 10;
    
    [Header("Towers")]
    public long maxTowerRange = 3000;
    
    [Header("Enemies")]
    public List<string> enemyDamageTexts;
    [Range(0, 100)]
    public long enemyTextChance;
    public float enemyRewardMultiplier = 1.01f;
    
    [Header("Rewards")]
    public long waveCompleteMultiplier = 10;
    
    [Header("Boosters")]
    public BoosterData boosterData;

}
