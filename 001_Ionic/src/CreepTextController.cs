/*
 * Pooled floating text. Init shows a random damage phrase from settings, replays its tweens and
 * sets its sorting layer; ReturnToPool hands it back.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class CreepTextController : MonoBehaviour
{
    public TextMeshPro txt;
    public DOTweenAnimation tweenAnim;
    public DOTweenAnimation tweenTextAnim;
    public DOTweenPath tweenPath;

    public ObjectPool pool;

    public const float defaultDuration = 2.0f;
    

    public void Init(ObjectPool p)
    {
        pool = p;
        // Integer Random.Range excludes the upper bound, so any index from 0 to Count − 1 can come
        // up.
        txt.text = Singleton<GlobalManager>.Instance.settings.enemyDamageTexts[Random.Range(0, Singleton<GlobalManager>.Instance.settings.enemyDamageTexts.Count)];
        tweenAnim.DORestart();
        tweenTextAnim.DORestart();
        tweenPath.DORestart();
        txt.renderer.sortingLayerName =  "overEnemies";
}

    public void ReturnToPool()
    {
        pool.ReturnObject(gameObject);
    }
}
