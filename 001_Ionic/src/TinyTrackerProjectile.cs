/*
 * An accelerating projectile whose damage grows with the distance flown. Its speed rises by
 * acceleration every frame. On impact, it adds a bonus proportional to the travelled distance, but
 * only once that distance exceeds minDist.
 */
using System.Numerics;
using UnityEngine;

public class TinyTrackerProjectile : Projectile {
    public float damagePercentage;
    public float minDist;
    public float acceleration;
    bool moving;
    float movingTime;
    float currentSpeed;

    /// <summary>
    /// Pooled objects are reused, so every Init resets the flight state.
    /// </summary>
    public override void Init (Transform container, ObjectPool p, Enemy t, BigInteger dmg, Vector3 pos, Vector2 sourceTowerPos) {
        base.Init (container, p, t, dmg, pos, sourceTowerPos);
        moving = true;
        movingTime = 0;
        currentSpeed = speed;
    }

    protected override void DoDamage () {
        moving = false;
        // By now currentSpeed has grown to about speed + acceleration·t, so this equals speed·t +
        // ½·acceleration·t². For example, speed 10, acceleration 4 and t = 1 give 14 − 2 = 12.
        float travelledDistance = currentSpeed * movingTime - .5f * acceleration * movingTime * movingTime;
        var totalDamage = damage;
        if (travelledDistance > minDist) {
            // The bonus is computed in thousandths. For example, damage 100, damagePercentage 0.05
            // and distance 12 give 0.6 → 600, then 100 * 600 / 1000 = 60, for 160 in total.
            BigInteger bonus = damage * (long) (damagePercentage * travelledDistance * 1000);
            bonus /= 1000;
            totalDamage = damage + bonus;
        }
        if (travelledDistance <= minDist) {
            totalDamage = damage;
        }
        target.TakeDamage (totalDamage, false, DamageSource.Tower, sourceTowerPosition, damageType);
    }

    protected override void LateUpdate () {
        if (gameManager.GetGameState () == GameManager.GameState.TowerPicking)
            return;
        if (target == null) {
            pool.ReturnObject (gameObject);
        }
        if (target && !target.currentHp.IsNegative && !target.currentHp.IsZero) {
            Vector3 nextPosition = Vector3.MoveTowards (transform.position, target.transform.position, currentSpeed * Time.deltaTime * gameManager.globalSpeedMultiplier);

            Vector3 difference = target.transform.position - transform.position;
            float rotationZ = Mathf.Atan2 (difference.y, difference.x) * Mathf.Rad2Deg - 90;
            transform.rotation = Quaternion.AngleAxis (rotationZ, Vector3.forward);

            if (Vector3.Distance (transform.position, target.transform.position) < .5f) {
                if (target != null) {
                    DoDamage ();
                }
                pool.ReturnObject (gameObject);
            } else
                transform.position = nextPosition;
        } else {
            target = null;
        }
        // Speed and flight time advance by Time.deltaTime alone, while the step above also scales
        // by globalSpeedMultiplier.
        if (moving) {
            currentSpeed += acceleration * Time.deltaTime;
            movingTime += Time.deltaTime;
        }
    }
}
