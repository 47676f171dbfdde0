/*
 * Holds twenty string constants, each equal to its own field name, so achievement identifiers are
 * referenced from one place instead of repeated as literals. Being const, the values are copied
 * into calling code at compile time, so code that uses them must be recompiled after a change.
 * Renaming a value changes the identifier it stands for, while renaming a field does not.
 */
using UnityEngine;

public class AchievementStrings 
{
    public const string adsWatched = "adsWatched";
    public const string tapDamage= "tapDamage";
    public const string towerDamage = "towerDamage";
    public const string towerKills = "towerKills";
    public const string enemiesTapped = "enemiesTapped";
    public const string coinPouches = "coinPouches";
    public const string enemiesKilled = "enemiesKilled";
    public const string flyingSquashed = "flyingSquashed";
    public const string coinsCollected = "coinsCollected";
    public const string gemsSpent = "gemsSpent";
    public const string bossKills = "bossKills";
    public const string towerUpgrades = "towerUpgrades";
    public const string damageUpgrades = "damageUpgrades";
    public const string crabsKilled = "crabsKilled";
    public const string leftoverCoins = "leftoverCoins";
    public const string chestsOpened = "chestsOpened";
    public const string maxTowerLevel = "maxTowerLevel";
    public const string enemiesSpawned = "enemiesSpawned";
    public const string lastSecondSave = "lastSecondSave";
    public const string daysInARow = "daysInARow";
}
