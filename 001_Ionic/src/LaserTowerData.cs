using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A beam: it keeps its target while it can, and each shot hits at once instead of flying.
/// </summary>
public class LaserTowerData : TowerData
{
    protected override void FindTarget(List<EnemyData> currentEnemies)
    {
        if (_target != null && currentEnemies.Contains(_target) && !_target.untargetable && CanTargetEnemy(_target) && Vector2.Distance(_target.position, position) <= range)
        {
            return;
        }

        base.FindTarget(currentEnemies);
    }

    protected override List<ProjectileData> Fire()
    {
        List<ProjectileData> shot = base.Fire();
        shot[0].position = _target.position;
        return shot;
    }
}
