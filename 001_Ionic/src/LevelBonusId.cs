/// <summary>
/// Names fifteen level bonus kinds, covering towers, creeps, rewards, Tapacitor and idle income,
/// numbered implicitly from zero.
/// </summary>
public enum LevelBonusId { 
    GroundTurret,
    AerialTowers,
    FlyingUnits,
    SnailiensCoinDrop,
    MagicTowers,
    BossDD,
    WaveReward,
    QuestReward,
    CreepSpeed,
    CreepSpawnTime,
    SoldTowers,
    Tapacitor,
    IdleIncome,
    CreepsHP,
    TowerUpgrades
}
