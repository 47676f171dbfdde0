/*
 * A laser tower that damages its target directly on each shot, with no projectile, and draws a
 * line-renderer beam from the fire position to the target while it has one. The tower keeps a
 * target for as long as it stays active, alive and in range. Each shot multiplies the damage of
 * the next one, so damage climbs against a single enemy and drops back to currentDamage whenever
 * FindTarget makes a fresh selection. Tower.LateUpdate still runs FindTarget and Fire through
 * UpdateTowerLogic, and this override adds the beam on top.
 */
using System.Collections.Generic;
using System.Numerics;
using Towers;
using UnityEngine;


public class LaserTurret : Tower {
    float targetTimer;
    public float damageIncreaseMultiplier;
    BigInteger adjustedDamage;
    public LineRenderer LaserDrawer;
    /// <summary>
    /// Checks only that the target is active, has HP above zero and is within 2D range. It does not
    /// check air/ground type or towerIgnored, which FindTarget's full scan applies to new picks.
    /// </summary>
    bool TargetAvailable() {
        if (!target.gameObject.activeInHierarchy)
            return false;
        if (target.currentHp <= 0)
            return false;
        Vector2 posE;
        posE.x = target.transform.position.x;
        posE.y = target.transform.position.y;
        Vector2 posT;
        posT.x = transform.position.x;
        posT.y = transform.position.y;
        float distance = Vector2.Distance(posE, posT);
        if (distance > range)
            return false;
        return true;
    }

    protected override void Fire() {
        Vector2 sourceTowerPos;
        sourceTowerPos.x = GetComponentInParent<Cell>().x;
        sourceTowerPos.y = GetComponentInParent<Cell>().y;
        target.TakeDamage(adjustedDamage, false, DamageSource.Tower, sourceTowerPos, ProjectileType.Normal);
        // The multiplier is kept in thousandths. For example, 100 damage with multiplier 1.2 gives
        // 100 * 1200 / 1000 = 120, then 144 on the next shot. A multiplier of 1.0004 truncates to
        // 1000, which means no growth.
        adjustedDamage = adjustedDamage * (long) (damageIncreaseMultiplier * 1000);
        adjustedDamage = adjustedDamage / 1000;
        OnFire.Invoke();
        OnTowerFired.Invoke(this);
        fireTimer = 0;
    }
    protected override void FindTarget() {
        Vector2 posE = default(Vector2), posT = default(Vector2);
        // Returning early keeps both target and adjustedDamage as they are, and that is what lets
        // damage ramp up across consecutive shots on the same enemy.
        if (target != null && TargetAvailable())
            return;
        target = null;
        List<Enemy> enemies = gameManager.currentSpawnedEnemies;
        if (enemies == null || enemies.Count == 0)
            return;
        List<Enemy> enemiesInRange = enemies.FindAll(e =>
        {
            if (e.currentHp <= 0)
                return false;

            if ((targetType == TargetType.Air && e.targetedBy == TargetType.Ground) ||
                    (targetType == TargetType.Ground && e.targetedBy == TargetType.Air))
                return false;

            posE.x = e.transform.position.x;
            posE.y = e.transform.position.y;

            posT.x = transform.position.x;
            posT.y = transform.position.y;

            float distance = Vector2.Distance(posE, posT);

            return distance <= range;
        });
        // Ignored enemies are removed after the HP, type and range filter, so they can never be
        // selected below.
        enemiesInRange.RemoveAll(e => e.towerIgnored);

        if (enemiesInRange == null || enemiesInRange.Count == 0)
            return;

        // The sort is ascending by distance to the chest, so FirstEnemy takes the first (smallest
        // distance) and LastEnemy the last. HP ties keep the earlier one, since the comparisons
        // are strict.
        enemiesInRange.Sort((a, b) => a.GetDistanceToChest().CompareTo(b.GetDistanceToChest()));
        switch (targetingMode) {
            case TargetingMode.LowestHp:
                target = enemiesInRange[0];
                enemiesInRange.ForEach(e =>
                {
                    if (e.currentHp < target.currentHp)
                        target = e;
                });
                break;
            case TargetingMode.HighestHp:
                target = enemiesInRange[0];
                enemiesInRange.ForEach(e =>
                {
                    if (e.currentHp > target.currentHp)
                        target = e;
                });
                break;
            case TargetingMode.FirstEnemy:
                target = enemiesInRange[0];
                break;
            case TargetingMode.LastEnemy:
                target = enemiesInRange[enemiesInRange.Count - 1];
                break;
        }
        // This runs only after a fresh scan. If targetingMode matches none of the four cases,
        // target stays null, and neither the timer nor adjustedDamage is reset.
        if (target != null) {
            targetTimer = 0;
            adjustedDamage = currentDamage;
        }
    }

    protected override void LateUpdate() {
        base.LateUpdate();
        if (target != null) {
            targetTimer += Time.deltaTime * gameManager.globalSpeedMultiplier;
            DrawLine();
        }
        else {
            // With no target, the beam is hidden and the fire animation is rewound to its first
            // frame.
            LaserDrawer.enabled = false;
            fireAnimator.Play(fireAnimationName, -1, 0f);
            fireAnimator.StopPlayback();
        }
    }

    void DrawLine() {
        LaserDrawer.useWorldSpace = true;
        LaserDrawer.positionCount = 2;
        LaserDrawer.SetPosition(0, firePosition.position);
        LaserDrawer.SetPosition(1, target.transform.position);

        LaserDrawer.enabled = true;
    }
}
