/*
 * Moves a projectile toward one target enemy per tick. UpdateLogic is called with elapsed time and
 * the live enemy list, and reports the end once the target is gone or within 0.1 units;
 * UpdateVisuals then copies the position to the GameObject. The damage field is not set by the
 * constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ProjectileData
{
    public Vector2 position;
    public ProjectileProperties properties;
    public GameObject projectileVisuals;
    public EnemyData target;
    public DamageInfo damage;
    public float speed;
    public float distanceTravelled;

    private ProjectileData()
    {
    }

    public ProjectileData(Vector2 pos, ProjectileProperties prop, EnemyData t)
    {
        position = pos;
        properties = prop;
        target = t;
        // Copied so acceleration changes only this projectile's speed.
        speed = properties.speed;
        distanceTravelled = 0f;
    }

    // return True if projectile should end
    public bool UpdateLogic(float time, List<EnemyData> currentEnemies)
    {
        if (target == null || currentEnemies.Contains(target) == false)
        {
            // Cleared so RotateProjectile stops turning toward a removed enemy.
            target = null;
            return true;
        }

        return UpdatePosition(time);
    }

    public float GetSpeed()
    {
        return speed;
    }

    public float GetDistanceTravelled()
    {
        return distanceTravelled;
    }

    public void UpdateVisuals()
    {
        projectileVisuals.transform.position = position;
    }

    // return True if projectile has arrived at target
    protected bool UpdatePosition(float time)
    {
        // Distance uses the speed before this call's acceleration, while the move below uses the
        // speed after it; acceleration is added once per call, not scaled by time.
        distanceTravelled += speed * time;
        speed += properties.acceleration;
        // MoveTowards never overshoots the target position.
        position = Vector2.MoveTowards(position, target.position, time * speed);

        RotateProjectile();

        if (Vector2.Distance(position, target.position) <= 0.1f)
            return true;

        return false;
    }

    // Only for visuals
    public virtual void RotateProjectile(bool snap = false)
    {
        if (projectileVisuals == null)
            return;

        if (target == null)
            return;
            
        var diffVec = target.position - position;
        // Atan2(x, y) measures the angle from the up axis, so the visual's up direction points at
        // the target.
        var newRotation = Quaternion.AngleAxis(Mathf.Atan2(diffVec.x, diffVec.y) * Mathf.Rad2Deg, Vector3.back);

        // Without snap, the visual turns only part of the way toward the target on each call.
        if (snap == false)
            projectileVisuals.transform.rotation = Quaternion.Lerp(projectileVisuals.transform.rotation, newRotation,
                Time.deltaTime * 50f);
        else
            projectileVisuals.transform.rotation = newRotation;
    }
}
