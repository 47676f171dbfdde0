using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps its target while it can, and fires faster with every shot at it: the fire interval starts
/// at startFireRate and drops by fireRateIncrease per shot, down to minFireRate. A new target
/// starts the spin-up again.
/// </summary>
public class BBGunTowerData : TowerData
{
    float fireRate;

    protected override void FindTarget(List<EnemyData> currentEnemies)
    {
        if (_target != null && currentEnemies.Contains(_target) && !_target.untargetable && CanTargetEnemy(_target) && Vector2.Distance(_target.position, position) <= range)
        {
            return;
        }

        base.FindTarget(currentEnemies);
        BBGunProperties bbGun = properties as BBGunProperties;
        if (bbGun != null)
        {
            fireRate = bbGun.startFireRate;
        }
    }

    protected override List<ProjectileData> Fire()
    {
        List<ProjectileData> shot = base.Fire();
        BBGunProperties bbGun = properties as BBGunProperties;
        if (bbGun != null && properties.fireRate > 0)
        {
            // Boosters scale the interval as they do the base fire rate.
            _timer = _timer * fireRate / properties.fireRate;
            fireRate = Mathf.Max(bbGun.minFireRate, fireRate - bbGun.fireRateIncrease);
        }
        return shot;
    }
}
