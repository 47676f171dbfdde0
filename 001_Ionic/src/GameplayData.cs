/*
 * Editor asset of tuning values for a level: game speed and its cap, boss HP multiplier, base
 * hitpoints, base reward and idle income strings, and two enemy-HP constants.
 */
using System.Numerics;
using UnityEngine;


[CreateAssetMenu(fileName = "GameplayData", menuName = "Gameplay/Gameplay Data", order = 1)]
public class GameplayData : ScriptableObject
{
    public float gameSpeed = 1f;
    public float maxGameSpeed = 3;
    //Boss has 20 times as much hp
    public long bossHpMultiplier = 20;

    public int baseHitpoints = 8;

    public string baseReward = "100";
    public string baseIdleIncome = "100";

    public float enemyHpConstant1 = .3f;
    public float enemyHpConstant2 = 300f;
}
