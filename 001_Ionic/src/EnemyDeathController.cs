/*
 * Pooled death effect: Restart clears and replays the particles, then schedules ReturnToPool two
 * seconds later, cancelling any earlier pending return.
 */
using UnityEngine;

public class EnemyDeathController : MonoBehaviour
{
    public ParticleSystem particles;
    public ObjectPool pool;

    public void Restart()
    {
        particles.Clear();
        particles.Play();
        CancelInvoke("ReturnToPool");
        Invoke("ReturnToPool", 2.0f);
    }

    public void ReturnToPool()
    {
        pool.ReturnObject(gameObject);
    }

    private void Update()
    {
        // A right mouse press replays it.
        if(Input.GetMouseButtonDown(1))
        {
            Restart();
        }
    }
}
