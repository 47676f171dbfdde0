/*
 * A homing projectile taken from an object pool. Init places it and stores its target, damage and
 * source cell. Each LateUpdate then steers it toward the target, applies damage once it is within
 * 0.5 units, and returns it to the pool. Movement is frozen while the game state is TowerPicking
 * and is otherwise scaled by globalSpeedMultiplier.
 */
using System.Numerics;
using Towers;
using UnityEngine;

public class Projectile : MonoBehaviour {
    protected Enemy target = null;
    protected BigInteger damage;
    public float speed;
    public ProjectileType damageType;
    [HideInInspector]
    public ObjectPool pool;
    protected GameManager gameManager;

    // If this projectile is a tower source, we fill in this
    protected Vector2 sourceTowerPosition;

    void Start () {
        gameManager = FindObjectOfType<GameManager> ();
    }

    /// <summary>
    /// This is virtual so that TinyTrackerProjectile can add its distance-based bonus.
    /// </summary>
    protected virtual void DoDamage () {
        target.TakeDamage (damage, false, DamageSource.Tower, sourceTowerPosition, damageType);
    }

    protected virtual void LateUpdate () {
        if (gameManager.GetGameState () == GameManager.GameState.TowerPicking)
            return;
        // Unity's null check also catches destroyed enemies, and returning to the pool here ends
        // the projectile's flight.
        if (target == null) {
            pool.ReturnObject (gameObject);
            return;
        }
        if (target && target.currentHp > 0) {
            Vector3 nextPosition = Vector3.MoveTowards (transform.position, target.transform.position, speed * Time.deltaTime * gameManager.globalSpeedMultiplier);

            Vector3 difference = target.transform.position - transform.position;
            // Subtracting 90 degrees points the transform's up axis at the target.
            float rotationZ = Mathf.Atan2 (difference.y, difference.x) * Mathf.Rad2Deg - 90;
            transform.rotation = Quaternion.AngleAxis (rotationZ, Vector3.forward);

            // The hit test uses the position before this frame's step, so impact lands on the
            // frame after the projectile comes within 0.5 units.
            if (Vector3.Distance (transform.position, target.transform.position) < .5f) {
                if (target != null) {
                    DoDamage ();
                }
                pool.ReturnObject (gameObject);
            } else
                transform.position = nextPosition;
        } else {
            // A target that dies before impact is dropped, so the next LateUpdate returns the
            // projectile to the pool without dealing damage.
            target = null;
        }
    }

    /// <summary>
    /// Here pos is a local position inside container. The z coordinate is then matched to the
    /// target's, so the distance test starts in the target's plane.
    /// </summary>
    public virtual void Init (Transform container, ObjectPool p, Enemy t, BigInteger dmg, Vector3 pos, Vector2 sourceTowerPos) {
        transform.SetParent (container, false);
        transform.position = Vector3.zero;
        transform.localPosition = pos;
        pool = p;

        target = t;
        damage = dmg;
        sourceTowerPosition = sourceTowerPos;

        transform.position = new Vector3 (transform.position.x, transform.position.y, target.transform.position.z);

        Vector3 difference = target.transform.position - transform.position;
        float rotationZ = (135 + Mathf.Atan2 (difference.y, difference.x)) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis (rotationZ, Vector3.forward);
    }
}
