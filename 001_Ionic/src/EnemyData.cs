/*
 * Holds the simulated state of one enemy, kept apart from its GameObject: its position along a
 * waypoint path, its hit points, and its frost, stun and knockback timers. DoUpdate ticks frost
 * and then calls UpdatePosition, which returns true only when the last waypoint is reached.
 * UpdateVisuals copies the position onto enemyVisuals, and nothing here does that on its own.
 * SetHitpoints has to run before DoDamage, because tap damage and the health percentage are both
 * based on maxHitpoints.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

public class EnemyData
{
    public EnemyId id;
    public EnemyClass specialty;

    public Vector2 position;
    public Vector2 startPosition;
    public List<WaypointData> waypoints;
    public GameObject enemyVisuals;
    public int targetWaypointIndex;

    public bool isBoss;
    public bool tapped;
    public bool summoned;

    protected float speed;

    public EnemyProperties properties;

    public BigInteger hitpoints;
    public BigInteger maxHitpoints;
    public float hitpointsPercentage;

    protected float frostTimer;
    protected float stunTimer;
    protected bool stunned;
    protected float knockBackTimer;
    protected bool knockbacked;
    protected Vector3 knockbackTargetPosition;
    protected float frostSpeedModifier = 1;

    public bool Stunned { get => stunned; } // read-only
    public bool Frozen { get => frostTimer > 0; } // read-only

    public bool untargetable;
    public bool untappable;

    public EnemyData(EnemyProperties p)
    {
        properties = p;
        // Base speed is copied once here; GetSpeed applies the global boss multiplier on top of
        // it.
        speed = properties.speed;
    }
    public virtual bool DoUpdate(float time)
    {
        if (frostTimer > 0)
        {
            frostTimer -= time;
            if (frostTimer <= 0)
            {
                // The slow is lifted only here, so frost wears off only through DoUpdate; calling
                // UpdatePosition alone keeps the enemy slowed.
                frostSpeedModifier = 1;
            }
        }
        return UpdatePosition(time);
    }
    public void Stun(float duration)
    {
        stunned = true;
        stunTimer = duration;
    }
    public void KnockBack(float duration)
    {
        knockbacked = true;
        knockBackTimer = duration;
    }
    public virtual float GetSpeed()
    {
        if (isBoss)
        {
            return speed * Singleton<GlobalManager>.Instance.settings.bossSpeedMultiplier;
        }

        return speed;
    }
    public virtual bool UpdatePosition(float time)
    {
        if (stunned)
        {
            stunTimer -= time;
            // On the frame the stun expires, the enemy moves again within that same frame.
            if (stunTimer <= 0)
            {
                stunned = false;
            }
            else
            {
                return false;
            }
        }

        if (knockbacked)
        {
            knockBackTimer -= time;
            if (knockBackTimer <= 0)
            {
                knockbacked = false;
            }
            // Knockback heads for the waypoint before the current target, or for the spawn point
            // at index 0. Each arrival lowers the index, so a long knockback can push the enemy
            // back past several waypoints. It moves at seven times normal speed and ignores frost.
            knockbackTargetPosition = targetWaypointIndex == 0 ? startPosition : waypoints[targetWaypointIndex - 1].position;
            position = Vector2.MoveTowards(position, knockbackTargetPosition, time * (GetSpeed() * 7));
            if (Vector2.Distance(position, knockbackTargetPosition) <= 0.01f)
            {
                position = knockbackTargetPosition;

                if (targetWaypointIndex > 0)
                {
                    targetWaypointIndex--;
                    UpdateOrientation();
                }
                return false;
            }
            // No forward step while knocked back.
            return false;
        }
        // Forward motion is scaled by frost. MoveTowards never overshoots, and the 0.01 snap
        // counts the waypoint as reached.
        position = Vector2.MoveTowards(position, waypoints[targetWaypointIndex].position, time * GetSpeed() * frostSpeedModifier);
        if (Vector2.Distance(position, waypoints[targetWaypointIndex].position) <= 0.01f)
        {
            position = waypoints[targetWaypointIndex].position;

            if (targetWaypointIndex < waypoints.Count - 1)
            {
                targetWaypointIndex++;
                UpdateOrientation();
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    public void UpdateOrientation()
    {
        if (enemyVisuals != null)
        {
            // Facing is taken from the waypoint currently being targeted.
            enemyVisuals.GetComponent<EnemyController>().UpdateOrientation(waypoints[targetWaypointIndex].enemyFacingDirection);
        }
    }
    public void UpdateVisuals()
    {
        if (enemyVisuals != null)
        {
            enemyVisuals.transform.position = position;
        }
    }
    public virtual void SetHitpoints(BigInteger hp, long bossMultiplier = 1)
    {
        // A boss gets the given value times bossMultiplier, and the percentage is reset to full.
        hitpoints = isBoss ? hp * bossMultiplier : hp;
        maxHitpoints = hitpoints;
        hitpointsPercentage = 1;
    }

    // Return true if dead
    public virtual bool DoDamage(DamageInfo damage)
    {
        if (damage.source == DamageInfo.DamageSource.Tower)
        {
            hitpoints -= damage.damage;
            if (damage.projectilesProperties.frostDamage)
            {
                frostTimer = damage.projectilesProperties.frostDuration;
                frostSpeedModifier = damage.projectilesProperties.frostSpeedModifier;
            }
        }
        else
        {
            tapped = true;
            // Tap damage is a share of max hit points plus one, with damagePercentage in percent
            // and three decimals kept: 2.5 on a max of 1000 gives 2500 * 1000 / 100000 + 1 = 26.
            BigInteger dmg = ((int)(damage.damagePercentage * 1000) * maxHitpoints / 100000) + 1;
            if (dmg.IsZero)
            {
                dmg = 1;
            }
            hitpoints -= dmg;

            if (damage.coldFinger)
            {
                frostTimer = damage.coldFingerDuration;
                frostSpeedModifier = damage.coldFingerModifier;
            }
        }
        hitpoints = BigInteger.Max(0, hitpoints);
        // Truncated to a whole percent, so 337 of 1000 gives 0.33.
        hitpointsPercentage = (int)(hitpoints * 100 / maxHitpoints) / 100f;
        if (hitpoints.IsZero || hitpoints.Sign == -1)
        {
            // A kill returns before the health bar or any animation is touched.
            return true;
        }

        if (enemyVisuals != null)
        {
            enemyVisuals.GetComponent<EnemyController>().healthbarController.SetPercentage(hitpointsPercentage);
            if ((damage.source == DamageInfo.DamageSource.Tower && damage.projectilesProperties.frostDamage) || damage.coldFinger)
            {
                float dur = damage.coldFinger ? damage.coldFingerDuration : damage.projectilesProperties.frostDuration;
                enemyVisuals.GetComponent<EnemyController>().PlayFrostAnim(dur);
            }
            enemyVisuals.GetComponent<EnemyController>().PlayDamageAnim();
        }
        return false;
    }

    public float GetDistanceToObjective()
    {
        // Remaining path length is the distance to the current target plus every later segment.
        // For example, 3 units from the target with one 5-unit segment left gives 8.
        float distance = Vector2.Distance(position, waypoints[targetWaypointIndex].position);
        for (int i = targetWaypointIndex; i < waypoints.Count - 1; i++)
        {
            distance += Vector2.Distance(waypoints[i].position, waypoints[i + 1].position);
        }
        return distance;
    }
}
