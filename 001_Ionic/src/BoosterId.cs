/// <summary>
/// Names seven booster kinds with explicit values from zero to six.
/// </summary>
public enum BoosterId {
    MoreCrowns = 0,
    MoreCreepCoins = 1,
    MoreTowerDamage = 2,
    MoreReward = 3,
    DiscountPriceUpgrades = 4,
    TowerFireRate = 5,
    TapacitorRecharge = 6
}
