/// <summary>
/// Names fifteen quest kinds about waves, coins, tapping, squashing or talking to creeps, and
/// upgrading towers; the values run from zero to fourteen.
/// </summary>
public enum QuestId {
    CompleteWaves,
    SquashCreeps,
    SquashCreep,
    CollectCoins,
    DestroyRandomCreeps,
    CollectLeftoverCoins,
    TapCreep,
    TapUndamagedCreeps,
    TapDifferentCreeps,
    TalkToCreeps,
    TapFlyingCreeps,
    UpgradeDifferentTowers,
    UpgradeTower,
    TapSummoned,
    TapFrozenCreeps
}
