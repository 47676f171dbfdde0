/*
 * Makes a tower that fires faster the longer it stays on one enemy. FindTarget keeps the current
 * target while it is still active, alive and within range. Otherwise it resets fireRate to
 * baseFireRate, clears the target and picks a new one from the game manager's spawned enemies.
 * Each Fire lowers fireRate by fireRateDecrease, and minFireRate is the floor.
 */
using UnityEngine;

public class BBGun : Tower {
	public float baseFireRate;
	public float minFireRate;
	public float fireRateDecrease;

	private Enemy currentTarget;

	/// <summary>
	/// Re-checks only active state, hp and x/y distance; the targetedBy, immunity and tower-ignore
	/// filters used when picking are not repeated here.
	/// </summary>
	private bool TargetAvailable() {
		if (!target.gameObject.activeInHierarchy) {
			return false;
		}

		if (target.currentHp <= 0) {
			return false;
		}
		
		var targetPos = new Vector2(target.transform.position.x, target.transform.position.y);
		var towerPos = new Vector2(transform.position.x, transform.position.y);
		var dist = Vector2.Distance(targetPos, towerPos);

		return (dist <= range);
	}

	protected override void Fire() {
		base.Fire();
		
		// With baseFireRate 1, fireRateDecrease 0.1 and minFireRate 0.5, shots give 0.9, 0.8 and
		// so on down to 0.5, where the floor holds it; the first shot at a new target only records
		// it and is not floored.
		fireRate -= fireRateDecrease;

		if (currentTarget != target) {
			currentTarget = target;
		} else {
			fireRate = Mathf.Max(fireRate, minFireRate);
		}
	}

	protected override void FindTarget() {
		// check if should return
		if (target != null && TargetAvailable()) {
			return;
		}
		
		// Reached only when the old target is gone, so the speed-up starts again from
		// baseFireRate.
		fireRate = baseFireRate;
		target = null;

		var tmpSpawnedEnemies = gameManager.currentSpawnedEnemies;
		enemiesInRange.Clear();

		if (tmpSpawnedEnemies == null || tmpSpawnedEnemies.Count == 0) return;
		for (var i = 0; i < tmpSpawnedEnemies.Count; i++) {
			var enemy = tmpSpawnedEnemies[i];
			// check if enemy is not already dead
			if (enemy.currentHp.IsNegative || enemy.currentHp.IsZero) continue;

			// check if enemy targeted by
			if ((targetType == Towers.TargetType.Air && enemy.targetedBy == Towers.TargetType.Ground) ||
			    (targetType == Towers.TargetType.Ground && enemy.targetedBy == Towers.TargetType.Air)) continue;

			// check if damageType is immune
			if (enemy.immuneTo == damageType) continue;

			// check if towers ignore the enemy
			if (enemy.towerIgnored) continue;

			var enemyPos = new Vector2(enemy.transform.position.x, enemy.transform.position.y);
			var towerPos = new Vector2(transform.position.x, transform.position.y);
			var dist = Vector2.Distance(enemyPos, towerPos);

			if (dist <= range) {
				enemiesInRange.Add(enemy);
			}
		}

		if (enemiesInRange == null || enemiesInRange.Count == 0) return;

		enemiesInRange.Sort((a, b) => a.GetDistanceToChest().CompareTo(b.GetDistanceToChest()));

		switch (targetingMode) {
			case Towers.TargetingMode.LowestHp:
				target = enemiesInRange[0];
				enemiesInRange.ForEach(e => {
					// Strict comparison keeps the earliest, chest-closest enemy on ties; HighestHp
					// below does the same.
					if(e.currentHp < target.currentHp) target = e;
				});
				break;

			case Towers.TargetingMode.HighestHp:
				target = enemiesInRange[0];
				enemiesInRange.ForEach(e => {
					if(e.currentHp > target.currentHp) target = e;
				});
				break;
			
			case Towers.TargetingMode.FirstEnemy:
				// FirstEnemy takes the enemy closest to the chest and LastEnemy the farthest.
				target = enemiesInRange[0];
				break;
			
			case Towers.TargetingMode.LastEnemy:
				target = enemiesInRange[enemiesInRange.Count - 1];
				break;
		}
	}
}
