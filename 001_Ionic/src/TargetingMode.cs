/// <summary>
/// Serializable targeting choices by hit points, creep order or random, with HighestHp as the
/// default.
/// </summary>
[System.Serializable]
public enum TargetingMode {
    HighestHp,
    LowestHp,
    FirstCreep,
    LastCreep,
    Random
}
