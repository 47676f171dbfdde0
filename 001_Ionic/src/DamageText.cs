/*
 * Pooled floating damage number. Init stores the pool it came from, writes the formatted value
 * with a trailing "!" for critical hits, and restarts both child tweens. ReturnToPool sends the
 * object back to that same pool.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class DamageText : MonoBehaviour
{
    public TextMeshPro dmg;
    public ObjectPool pool;

    public void Init(ObjectPool p, DamageInfo dInfo)
    {
        pool = p;
        dmg.text = Utils.GetFormattedCost(dInfo.value);
        transform.localScale = Vector3.one;
        if (dInfo.critical) dmg.text += "!";
        GetComponentInChildren<DOTweenAnimation>().DORestart();
        GetComponentInChildren<DOTweenPath>().DORestart();
    }

    public void ReturnToPool()
    {
        pool.ReturnObject(gameObject);
    }

    public void ResetColor()
    {
    }
}
