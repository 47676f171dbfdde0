using System.Collections.Generic;

/// <summary>
/// The missile leaves on firing and the next one is ready half a fire interval later; the tower
/// holds its aim until then.
/// </summary>
public class TinyTrackerTowerData : TowerData
{
    float reloadTimer;

    public override List<ProjectileData> UpdateLogic(float time, List<EnemyData> currentEnemies)
    {
        reloadTimer -= time;
        return base.UpdateLogic(time, currentEnemies);
    }

    protected override List<ProjectileData> Fire()
    {
        List<ProjectileData> shot = base.Fire();
        reloadTimer = _timer / 2;
        return shot;
    }

    public override void RotateTower(bool snap = false)
    {
        if (reloadTimer <= 0)
        {
            base.RotateTower(snap);
        }
    }
}
