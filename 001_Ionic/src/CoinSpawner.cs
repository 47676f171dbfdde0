/*
 * Plays a coin-fly effect. Spawn takes numSpawns coins from the prefab's pool and scatters them
 * near a start point. Each coin grows from zero, plays the collect sound and moves to the target.
 * On arrival it returns to the pool and pulses the target.
 */
using DG.Tweening;
using UnityEngine;

public class CoinSpawner : MonoBehaviour
{
    public GameObject prefab;
    public Transform parent;
    public Transform target;
    public int numSpawns = 5;
    const float defaultDelay = 0.05f;
    /// <summary>
    /// The parent and target parameters shadow the fields of the same name, and Spawn uses the
    /// parameters. Each coin's scale tween is delayed by delay * i, so with the default 0.05 the
    /// coins start 0.05 s apart.
    /// </summary>
    public void Spawn(Transform parent, Vector2 startPos, Transform target, float delay = defaultDelay)
    {
        for (int i = 0; i < numSpawns; i++)
        {
            ObjectPool pool = PoolManager.GetPool(prefab);
            GameObject coin = pool.GetObject();

            coin.transform.SetParent(parent);
            // An offset of up to 25 units on each axis scatters the coins. Because startPos is a
            // Vector2, the resulting position has z = 0.
            coin.transform.position = startPos + new Vector2(UnityEngine.Random.Range(-25f, 25f), UnityEngine.Random.Range(-25f, 25f));
            // Starting at zero scale keeps each coin invisible until its delayed pop-in tween
            // runs.
            coin.transform.localScale = Vector3.zero;
            coin.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.InSine).OnComplete(() =>
            {
                Singleton<SoundManager>.Instance.PlayCoinCollect();
                coin.transform.DOMove(target.position, 0.2f).OnComplete(() =>
                {
                    // Each coin goes back to the pool as soon as it arrives. The pulse then grows
                    // the target to 1.2 and returns it to 1.
                    pool.ReturnObject(coin);
                    target.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f).OnComplete(() =>
                    {
                        target.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
                    });
                }).SetEase(Ease.InOutSine);
            }).SetDelay(delay * i);
        }
    }
}
