/*
 * Declares upgrade entry types and the UpgradesData asset that lists them by category: tower, idle
 * income, boosters, tap effects and tower damage pricing. Most entry types implement IUpgrade,
 * exposing a long price and one numeric field through GetChance. That field may be a discount,
 * chance, multiplier, increase, seconds or enemy count. Booster entries carry a duration, an ad
 * flag and a float price, and they, like TapUpgrade, do not implement IUpgrade. Fixed effect
 * parameters, such as stun duration, are constants rather than list data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TapUpgrade
{
    /// <summary>
    /// Static fields belong to the type and are not serialized by Unity, so they cannot be set per
    /// entry in the inspector.
    /// </summary>
    public static string description;
    public long price;
    public float discount;
    public float chance;
}
[Serializable]
public class UpgradeTowerCost : IUpgrade
{
    /// <summary>
    /// GetChance returns the discount converted to float, so callers reading this as an IUpgrade
    /// get the discount.
    /// </summary>
    public long discount;
    public long price;
    public float GetChance() => discount;

    public long GetPrice() => price;
}
[Serializable]
public class UpgradeTowerCriticalChance : IUpgrade
{
    public long chance;
    public long price;
    public float GetChance() => chance;

    public long GetPrice() => price;
}

[Serializable]
public class UpgradeTowerCriticalMultiplier : IUpgrade
{
    /// <summary>
    /// defaultMultiplier is a constant outside the list, while GetChance returns the per-entry
    /// multiplier field.
    /// </summary>
    public const long defaultMultiplier = 2;
    public long multiplier;
    public long price;
    public float GetChance() => multiplier;

    public long GetPrice() => price;
}

[Serializable]
public class UpgradeEnemyReward : IUpgrade
{
    public long increase;
    public long price;
    public float GetChance() => increase;

    public long GetPrice() => price;
}

[Serializable]
public class UpgradeIdleIncome : IUpgrade
{
    public long increase;
    public long price;
    public float GetChance() => increase;

    public long GetPrice() => price;
}

[Serializable]
public class UpgradeIdleCollectTime : IUpgrade
{
    public long seconds;
    public long price;
    /// <summary>
    /// GetChance returns the collect-time seconds as a float.
    /// </summary>
    public float GetChance() => seconds;

    public long GetPrice() => price;
}

[Serializable]
public class UpgradeBoosterEnemy
{
    public static string description;
    /// <summary>
    /// Because percentage is static, all entries of this booster type share one value, and the
    /// inspector does not edit it.
    /// </summary>
    public static float percentage;
    public float duration;
    public bool ad;
    public float price;
}

[Serializable]
public class UpgradeBoosterRubies
{
    public static string description;
    public static float percentage;
    public float duration;
    public bool ad;
    public float price;
}

[Serializable]
public class UpgradeBoosterIdleIncome
{
    public static string description;
    public static float percentage;
    public float duration;
    public bool ad;
    public float price;
}

[Serializable]
public class UpgradeBoosterIdleIncomeCollect
{
    public static string description;
    public static float percentage;
    public float duration;
    public bool ad;
    public float price;
}

[Serializable]
public class UpgradeTapInstakill : IUpgrade
{
    public float chance;
    public long price;
    public float GetChance() => chance;

    public long GetPrice() => price;
}
[Serializable]
public class UpgradeTapStun : IUpgrade
{
    /// <summary>
    /// Stun length is fixed at 2 seconds for every entry; only chance and price vary.
    /// </summary>
    public const float duration = 2f;
    public float chance;
    public long price;
    public float GetChance() => chance;

    public long GetPrice() => price;
}
[Serializable]
public class UpgradeTapColdFingers : IUpgrade
{
    public const float duration = 3f;
    /// <summary>
    /// Every entry shares the 3 second duration and the 0.5 modifier; entries differ only in chance
    /// and price.
    /// </summary>
    public const float modifier = 0.5f;
    public float chance;
    public long price;
    public float GetChance() => chance;

    public long GetPrice() => price;
}
[Serializable]
public class UpgradeTapTeleportation : IUpgrade
{
    public float chance;
    public long price;
    public float GetChance() => chance;

    public long GetPrice() => price;
}
[Serializable]
public class UpgradeTapKnockback : IUpgrade
{
    /// <summary>
    /// Knockback lasts 0.2 s at speed 7 for all entries.
    /// </summary>
    public const float duration = 0.2f;
    public const float speed = 7f;
    public float chance;
    public long price;
    public float GetChance() => chance;

    public long GetPrice() => price;
}
[Serializable]
public class UpgradeTapThiefTouch : IUpgrade
{
    /// <summary>
    /// The int constant 10 is shared by both thief-touch lists in UpgradesData.
    /// </summary>
    public const int percentage = 10;
    public float chance;
    public long price;
    public float GetChance() => chance;

    public long GetPrice() => price;
}

[Serializable]
public class UpgradeTapPierce : IUpgrade
{
    public int numEnemies;
    public long price;
    /// <summary>
    /// GetChance returns the number of pierced enemies as a float, so 3 becomes 3f.
    /// </summary>
    public float GetChance() => numEnemies;

    public long GetPrice() => price;
}

[CreateAssetMenu(fileName = "UpgradesData", menuName = "Gameplay/UpgradesData", order = 1)]
public class UpgradesData : ScriptableObject
{
    public List<UpgradeTowerCost> towerCost;
    public List<UpgradeTowerCriticalChance> towerCriticalChance;
    public List<UpgradeTowerCriticalMultiplier> towerCriticalMultiplier;
    /// <summary>
    /// Header attributes only group fields in the inspector; they do not affect serialization.
    /// </summary>
    [Header("IdleIncome")]
    public List<UpgradeEnemyReward> enemyReward;
    public List<UpgradeIdleIncome> idleIncome;
    public List<UpgradeIdleCollectTime> idleCollectTime;
    [Header("Boosters")]
    public List<UpgradeBoosterEnemy> boosterEnemy;
    public List<UpgradeBoosterRubies> boosterRubies;
    public List<UpgradeBoosterIdleIncome> boosterIdleIncome;
    public List<UpgradeBoosterIdleIncomeCollect> boosterIdleIncomeCollect;
    [Header("Tap")]
    public List<UpgradeTapInstakill> tapInstakill;
    public List<UpgradeTapStun> tapStun;
    public List<UpgradeTapColdFingers> tapColdFingers;
    public List<UpgradeTapTeleportation> tapTeleportation;
    public List<UpgradeTapKnockback> tapKnockback;
    /// <summary>
    /// Rubies and coins use the same entry type, each with its own chance and price list, while
    /// sharing the constant percentage.
    /// </summary>
    public List<UpgradeTapThiefTouch> tapThiefTouchRubies;
    public List<UpgradeTapThiefTouch> tapThiefTouchCoins;
    public List<UpgradeTapPierce> tapPierce;
    [Header("Towers")]
    public long damagePercentageBaseCost = 1000;
    public long damagePercentageIncrease = 10;
    public long damagePercentageIncreaseBasePrice = 100;



}
