/*
 * Holds the simulation state for one placed tower, separate from its GameObject in towerVisuals.
 * Each tick the caller passes elapsed time and the live enemy list to UpdateLogic. It counts down
 * the fire timer, re-picks a target with FindTarget and, once the timer has run out with a target
 * present, returns the projectile list from Fire; otherwise it returns null.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Numerics;

public class TowerData
{
    public TowerId id;
    public int slot;
    public Vector2 position;

    public uint uId;

    public ProjectileProperties projectileProperties;
    public TowerProperties properties;

    public TargetingMode targetingMode;
    public EnemyMovementClass selectedTargeting;

    public GameObject towerVisuals;

    protected List<EnemyData> enemiesInRange = new List<EnemyData>();
    protected List<EnemyData> enemies = new List<EnemyData>();

    // Logic
    protected float _timer;
    protected EnemyData _target;

    protected Vector2 posE;
    protected Vector2 posT;

    public BigInteger level;
    public BigInteger damage;
    public BigInteger upgradePrice;
    public BigInteger totalValue;
    public float range;

    /// <summary>
    /// While set, UpdateLogic and RotateTower return at once, so the timer is frozen and no target
    /// is picked.
    /// </summary>
    protected bool isMoving = false;

    public void SetMoving(bool val)
    {
        isMoving = val;
    }

    public virtual List<ProjectileData> UpdateLogic(float time, List<EnemyData> currentEnemies)
    {
        if (isMoving)
        {
            return null;
        }
        // The timer keeps going below zero while there is no target, so the tower fires on the
        // first tick a target appears.
        _timer -= time;
        FindTarget(currentEnemies);
        if (_target != null && _timer <= 0)
        {
            return Fire();
        }

        return null;
    }

    protected virtual List<ProjectileData> Fire()
    {
        _timer = properties.fireRate;
        if(Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.TowerFireRate))
        {
            // The TowerFireRate booster cuts the delay by half its value in percent: fireRate 1.0
            // with value 50 gives 1.0 - 1.0 * 50 / 200 = 0.75.
            _timer -= _timer * Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.TowerFireRate) / 200;
        }

        if (towerVisuals != null)
        {
            towerVisuals.GetComponent<TowerController>().Fire(_timer);
        }

        var projectile = new ProjectileData(position, projectileProperties, _target);
        DamageInfo damageInfo = new DamageInfo();

        if (Singleton<UpgradesManager>.Instance.towerDamageLevel > -1)
        {
            // Damage upgrades add damagePercentageIncrease percent per level, counting levels from
            // 0. An increase of 10 at level 2 gives 100 + 10 * 3 = 130, so damage 200 becomes 200
            // * 130 / 100 = 260, and the BigInteger division drops any fraction.
            long damagePercentage = 100 + (Singleton<UpgradesManager>.Instance.upgradesData.damagePercentageIncrease *
                          (Mathf.Max(0, Singleton<UpgradesManager>.Instance.towerDamageLevel + 1)));

            damageInfo.damage = damage * damagePercentage;
            damageInfo.damage /= 100;
        }
        else
            damageInfo.damage = damage;


        if (Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.MoreTowerDamage))
        {
            // MoreTowerDamage adds its value in percent on top: 260 with value 20 becomes 260 +
            // 5200 / 100 = 312.
            damageInfo.damage += damageInfo.damage * Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.MoreTowerDamage) / 100;
        }

        damageInfo.projectilesProperties = projectileProperties;
        projectile.damage = damageInfo;
        return new List<ProjectileData> { projectile };
    }

    protected bool CanTargetEnemy(EnemyData enemy)
    {
        // Every movement flag of the enemy must also be set in selectedTargeting; one missing flag
        // rules it out.
        if ((enemy.properties.movement & selectedTargeting) != enemy.properties.movement)
        {
            return false;
        }

        if (enemy.properties.immunity == properties.damageType)
        {
            return false;
        }

        return true;
    }

    protected virtual void FindTarget(List<EnemyData> currentEnemies)
    {
        enemies = currentEnemies;
        enemiesInRange.Clear();
        if (enemies == null || enemies.Count == 0)
        {
            _target = null;
            return;
        }

        for (int i = 0; i < enemies.Count; i++)
        {
            if (CanTargetEnemy(enemies[i]))
            {
                posE = enemies[i].position;
                posT = this.position;
                if (Vector2.Distance(posE, posT) <= range)
                {
                    enemiesInRange.Add(enemies[i]);
                }
            }
        }

        if (enemiesInRange == null || enemiesInRange.Count == 0)
        {
            _target = null;
            return;
        }

        // Untargetable enemies are dropped after the range pass, and an empty result clears the
        // target.
        enemiesInRange.RemoveAll(e => e.untargetable);

        if (enemiesInRange.Count == 0)
        {
            _target = null;
            return;
        }

        // Sorting by ascending GetDistanceToObjective puts the smallest distance at index 0.
        // FirstCreep takes that end and LastCreep takes the other.
        enemiesInRange.Sort(
            (EnemyData a, EnemyData b) => a.GetDistanceToObjective().CompareTo(b.GetDistanceToObjective()));

        switch (targetingMode)
        {
            case TargetingMode.LowestHp:
                _target = enemiesInRange[0];

                // Strict comparisons here and in HighestHp keep the enemy with the smaller
                // distance to its objective when hitpoints tie.
                for (int i = 0; i < enemiesInRange.Count; i++)
                {
                    if (enemiesInRange[i].hitpoints < _target.hitpoints)
                        _target = enemiesInRange[i];
                }
                break;

            case TargetingMode.HighestHp:
                _target = enemiesInRange[0];

                for (int i = 0; i < enemiesInRange.Count; i++)
                {
                    if (enemiesInRange[i].hitpoints > _target.hitpoints)
                        _target = enemiesInRange[i];
                }
                break;

            case TargetingMode.LastCreep:
                _target = enemiesInRange[enemiesInRange.Count - 1];
                break;

            case TargetingMode.FirstCreep:
                _target = enemiesInRange[0];
                break;

            case TargetingMode.Random:

                // Random keeps its current target while that enemy is still in range and
                // targetable, and only draws a new one otherwise.
                if (_target == null)
                {
                    _target = enemiesInRange[Random.Range(0, enemiesInRange.Count)];
                }
                else if (!enemiesInRange.Contains(_target))
                {
                    _target = enemiesInRange[Random.Range(0, enemiesInRange.Count)];
                }
                break;
        }
    }

    public virtual void RotateTower(bool snap = false)
    {
        if (isMoving)
        {
            return;
        }
        if (_target == null)
        {
            return;
        }

        Vector3 direction = this._target.enemyVisuals.transform.position - towerVisuals.GetComponent<TowerController>().rotatingPart.transform.position;
        // Atan2(x, y) measures the angle from +y toward +x, and turning about -z by that angle
        // points the rotating part's up axis at the target. For example, a target straight to the
        // right gives 90 degrees.
        var angle = Quaternion.AngleAxis(Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg, Vector3.back);

        if (!snap)
        {
            // A Lerp factor of deltaTime * 50 is about 0.83 at 60 fps, so the part turns most of
            // the way each frame; snap sets the final angle at once.
            towerVisuals.GetComponent<TowerController>().rotatingPart.transform.rotation = Quaternion.Lerp(towerVisuals.GetComponent<TowerController>().rotatingPart.transform.rotation, angle, Time.deltaTime * 50);
        }
        else
        {
            towerVisuals.GetComponent<TowerController>().rotatingPart.transform.rotation = angle;
        }
    }
}
