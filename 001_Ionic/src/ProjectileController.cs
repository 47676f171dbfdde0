/*
 * Places a projectile at its start position and remembers the pool it came from. Kill hands it
 * back to that pool and does nothing when no pool was given.
 */
using UnityEngine;

public class ProjectileController : MonoBehaviour
{
    public ProjectileId id;
    private ObjectPool _pool;

    public virtual void Init(Vector3 startingPosition, Transform container, ObjectPool owningPool = null)
    {
        transform.position = startingPosition;
        _pool = owningPool;
    }
    public void Kill()
    {
        if (_pool != null)
        {
            _pool.ReturnObject(gameObject);
        }
    }
}
