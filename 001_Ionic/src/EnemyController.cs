/*
 * Drives the look of one pooled enemy object. Init places, scales and re-sorts it on each reuse,
 * the damage and frost calls tint its sprites through DOTween, and Kill hands it back to its pool.
 * Every tint skips sprites whose parent carries the HealthBarController, so the bar keeps its own
 * colours. Frost sets isFrosty, and the colour restore after a hit reads it, so a frozen enemy
 * goes back to the frost tint and not to white.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class EnemyController : MonoBehaviour {

	public EnemyId id;
	public EnemyClass specialty;
	public GameObject enemyVisuals;
	public HealthBarController healthbarController;
	public EnemyProperties properties;
	[HideInInspector]
	public int randSortOrder = 0;
	private int _targetWaypointIndex;
	const float damageAnimationTime = 0.05f;

	private float GetSpeed () {
		return 1;
	}

	protected ObjectPool _pool;
	protected bool isFrosty;
	protected Vector3 defaultSize = new Vector3(1f, 1f, 1f);
	/// <summary>
	/// Bosses get twice the default scale and the crown. The visuals' x scale is made positive so
	/// that a left flip from the object's last use is undone before the new sort order and health
	/// are applied.
	/// </summary>
	public virtual void Init (EnemyData enemyData, Transform container, ObjectPool owningPool = null)
	{
		transform.position = enemyData.position;
		transform.parent = container;
		_pool = owningPool;
		transform.localScale = enemyData.isBoss ? 2f * defaultSize : defaultSize;
        crown.SetActive(enemyData.isBoss);
		enemyVisuals.transform.localScale = new Vector3(Mathf.Abs(enemyVisuals.transform.localScale.x), enemyVisuals.transform.localScale.y, enemyVisuals.transform.localScale.z);
		healthbarController.SetPercentage (enemyData.hitpointsPercentage);
		AssignRandomSortingOrder (enemyData.properties.movement, enemyData.isBoss);
		isFrosty = false;
	}
	public GameObject crown;
	protected void AssignRandomSortingOrder (EnemyMovementClass movement, bool isBoss)
	{
		SpriteRenderer[] renderers = enemyVisuals.GetComponentsInChildren <SpriteRenderer> (true);
		int previousSortOrder = randSortOrder;
		// Air enemies draw from 2500 to 4999 and ground enemies from 0 to 2499, so fliers always
		// render above walkers. A boss gets a fixed 6000, which puts it above both.
		randSortOrder = (movement == EnemyMovementClass.Air ? 2500 : 0) + Random.Range (0, 2500);
		if (isBoss) {
			randSortOrder = 6000;
		}
		foreach (var item in renderers)
		{
			// Adds to the order and does not replace it, so child layering is kept; the offset of
			// the object's last use is taken off first.
			item.sortingOrder += randSortOrder - previousSortOrder;
			item.sortingLayerName = "enemies";
			// Renderers under the health bar keep their own colour; all the others lose any
			// leftover damage or frost tint.
			if(item.transform.parent.GetComponent<HealthBarController>() == null)
				item.color = Color.white;
		}
	}

	public void PlayDamageAnim ()
	{
		var renderers = enemyVisuals.GetComponentsInChildren <SpriteRenderer> (true);
		for (int i = 0; i < renderers.Length; i++)
		{
			var item = renderers [i];
			if(item.transform.parent.GetComponent<HealthBarController>() != null)
				continue;
			DOTween.To (() => item.color, x => item.color = x, Color.red, damageAnimationTime);
		}
		// ReverseColor is called by name after the same 0.05 seconds the red tween takes, so
		// renaming that method silently breaks the flash.
		Invoke ("ReverseColor", damageAnimationTime);
	}

	public void ReverseColor () {
		var renderers = enemyVisuals.GetComponentsInChildren <SpriteRenderer> (true);
		for (int i = 0; i < renderers.Length; i++)
		{
			var item = renderers [i];
			if(item.transform.parent.GetComponent<HealthBarController>() != null)
				continue;
			Color targetColor = Color.white;
			// A frozen enemy is restored to the frost tint (red at 0.5) instead of white, so a hit
			// does not clear the frost look.
			if(isFrosty)
			{
				targetColor.r = 0.5f;
			}
			DOTween.To (() => item.color, x => item.color = x, targetColor, damageAnimationTime);
		}
	}

	void OnReachedEnd ()
	{
		
	}

	public void Kill ()
	{
		// Without an owning pool the object is neither returned nor destroyed.
		if (_pool != null)
		{
			_pool.ReturnObject (this.gameObject);
		}
	}

    public void UpdateOrientation (EnemyFacingDirection direction)
    {
        // Absolute values are used, so calling this again with the same direction changes nothing;
        // the health bar is mirrored along with the body.
        Vector3 scale = enemyVisuals.transform.localScale;
		Vector3 hbScale = healthbarController.gameObject.transform.localScale;
		
		if (direction == EnemyFacingDirection.Left) {
			scale.x = -Mathf.Abs (scale.x);
			hbScale.x = -Mathf.Abs (healthbarController.gameObject.transform.localScale.x);
		} else {
			scale.x = Mathf.Abs (scale.x);
			hbScale.x = Mathf.Abs (healthbarController.gameObject.transform.localScale.x);
		}
		enemyVisuals.transform.localScale = scale;
		healthbarController.gameObject.transform.localScale = hbScale;
    }

	public void PlayFrostAnim (float duration)
	{
		isFrosty = true;
		var renderers = enemyVisuals.GetComponentsInChildren <SpriteRenderer> (true);
		for (int i = 0; i < renderers.Length; i++)
		{
			var item = renderers [i];
			if(item.transform.parent.GetComponent<HealthBarController>() != null)
				continue;
			Color targetColor = item.color;
			targetColor.r = 0.5f;
			DOTween.To (() => item.color, x => item.color = x, targetColor, 0.1f);
		}
		// Cancelling first means a new frost restarts the countdown, so an earlier and shorter one
		// cannot end the tint early.
		CancelInvoke ("ReversFrost");
		Invoke ("ReversFrost", duration);
	}

	public void ReversFrost ()
	{
		isFrosty = false;
		var renderers = enemyVisuals.GetComponentsInChildren <SpriteRenderer> (true);
		for (int i = 0; i < renderers.Length; i++)
		{
			var item = renderers [i];
			if(item.transform.parent.GetComponent<HealthBarController>() != null)
				continue;
			DOTween.To (() => item.color, x => item.color = x, Color.white, 0.1f);
		}

	}
}
