using UnityEngine;

public class EnemyDeathController : MonoBehaviour
{
    public ParticleSystem particles;
    public ObjectPool pool;

    public void Restart()
    {
        particles.Clear();
        particles.Play();
        Invoke("ReturnToPool", 2.0f);
    }

    public void ReturnToPool()
    {
        pool.ReturnObject(gameObject);
    }

    private void Update()
    {
        if(Input.GetMouseButton(1))
        {
            Restart();
        }
    }
}
