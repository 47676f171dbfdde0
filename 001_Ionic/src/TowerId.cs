/// <summary>
/// Serializable list of ten tower kinds, numbered implicitly from zero.
/// </summary>
[System.Serializable]
public enum TowerId {
    MicroTurret,
    TankTurret,
    WatchTower,
    Cannon,
    Crossbow,
    FrostTower,
    BBGunTower,
    LaserTower,
    TrackerTower,
    TinyTracker
}
