/*
 * Once Init is called, returns this GameObject to the given pool after hideAfter seconds.
 */
using UnityEngine;

public class StunController : MonoBehaviour
{
	public ObjectPool pool;

	public void Init(ObjectPool p, float hideAfter)
	{
		pool = p;
		Invoke("ReturnToPool", hideAfter);
	}

	public void ReturnToPool()
	{
		pool.ReturnObject(this.gameObject);
	}
}
