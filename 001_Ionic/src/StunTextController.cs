/*
 * Pooled floating label: Init sets the text, replays its path tween over the given duration and
 * puts it on the overEnemies sorting layer; ReturnToPool gives it back to the pool that Init
 * received.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class StunTextController : MonoBehaviour
{
    public TextMeshPro txt;
    public DOTweenPath tweenPath;
    public ObjectPool pool;
    public void Init(ObjectPool p, string text, float duration)
    {
        pool = p;
        txt.text = text;
        tweenPath.duration = duration;
        tweenPath.DORestart();

        txt.renderer.sortingLayerName = "overEnemies";
    }

    public void ReturnToPool()
    {
        pool.ReturnObject(this.gameObject);
    }
}
