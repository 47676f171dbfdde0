/*
 * Shows one pooled floating damage number: Init sets its value and restarts its tweens, and
 * ReturnToPool gives it back.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class DamageTextController: MonoBehaviour
{
	public TextMeshPro dmg;
	public DOTweenAnimation tweenAnim;
	public DOTweenPath tweenPath;
	[HideInInspector]
	public ObjectPool pool;
	public const float defaultDuration = 2f;

	public void Init(ObjectPool p, DamageInfo dInfo)
	{
		pool = p;
		dmg.SetNumber(dInfo.damage);
		if (dInfo.isCritical)
		{
			// The mark is appended after SetNumber has written the value.
			dmg.text += "!";
		}
		// Both tweens get the same duration before restarting, so the animation and the path end
		// together.
		tweenAnim.duration = defaultDuration;
		tweenPath.duration = defaultDuration;
		tweenAnim.DORestart(false);
		tweenPath.DORestart(false);
		dmg.renderer.sortingLayerName = "overEnemies";
	}

	public void ReturnToPool()
	{
		pool.ReturnObject(gameObject);
	}
}
