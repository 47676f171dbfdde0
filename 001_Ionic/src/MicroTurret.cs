/*
 * A tower variant that alternates its shots between two barrels, each with its own fire animation,
 * and otherwise launches pooled projectiles the same way Tower.Fire does.
 */
using UnityEngine;

public class MicroTurret : Tower {
    [HeaderAttribute ("MicroTurretProperties")]
    public Transform FirePosition1;
    public Transform FirePosition2;
    public string FireAnimationName1;
    public string FireAnimationName2;
    /// <summary>
    /// Toggles between 0 and 1. An even value uses barrel 1 and animation 1, and odd uses the
    /// second pair.
    /// </summary>
    int firePosIndex;

    protected override void Fire () {
        ObjectPool pool = PoolManager.GetPool (projectile.gameObject);
        GameObject proj = pool.GetObject ();
        Vector3 firePos = firePosIndex % 2 == 0 ? FirePosition1.position : FirePosition2.position;
        string animName = firePosIndex % 2 == 0 ? FireAnimationName1 : FireAnimationName2;
        firePos.z = 0;
        firePosIndex = (firePosIndex + 1) % 2;
        Vector2 sourceTowerPos;
        sourceTowerPos.x = GetComponentInParent<Cell> ().x;
        sourceTowerPos.y = GetComponentInParent<Cell> ().y;

        proj.GetComponent<Projectile> ().Init (gameManager.map.projectiles.transform, pool, target, GetDamage (), firePos, sourceTowerPos);

        OnFire.Invoke ();
        OnTowerFired.Invoke (this);
        fireTimer = 0;

        if (fireAnimator != null && !string.IsNullOrEmpty (animName)) {
            // Stretches the controller's first clip to last one fire interval. For example, a 0.5
            // s clip with fireRate 0.25 plays at speed 2.
            fireAnimator.speed = fireAnimator.runtimeAnimatorController.animationClips[0].length / fireRate;
            fireAnimator.Play (animName, fireAnimator.GetLayerIndex ("Base Layer"), 0);
        }
    }
}
