/*
 * Makes a tower that picks a fresh target on every FindTarget call instead of keeping its last
 * one. It filters the game manager's spawned enemies by hp, targetedBy, immunity and tower-ignore,
 * though enemies named Guardian stay eligible even when ignored. It keeps those within range on
 * x/y, sorts them by distance to the chest and chooses one by targetingMode. Fire adds nothing to
 * the base tower's shot.
 */
using UnityEngine;

public class CrossbowTower : Tower
{
	private const string GuardianName = "Guardian";
	public string reloadAnimationName;

	protected override void Fire() {
		base.Fire();
	}
	
			
	protected override void FindTarget() {
		// Cleared first, so when no enemy qualifies the tower ends with no target.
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
			
			// check if Guardian is ignored or not
			if (enemy.towerIgnored && enemy.enemyName != GuardianName) continue;

			var enemyPos = new Vector2(enemy.transform.position.x, enemy.transform.position.y);
			var towerPos = new Vector2(transform.position.x, transform.position.y);
			var dist = Vector2.Distance(enemyPos, towerPos);

			if (dist <= range) {
				enemiesInRange.Add(enemy);
			}
		}

		if (enemiesInRange == null || enemiesInRange.Count == 0) return;

		// Ascending distance to chest: FirstEnemy takes the first entry and LastEnemy the last.
		enemiesInRange.Sort((a, b) => a.GetDistanceToChest().CompareTo(b.GetDistanceToChest()));

		switch (targetingMode) {
			case Towers.TargetingMode.LowestHp:
				target = enemiesInRange[0];
				enemiesInRange.ForEach(e => {
					// Strict less-than keeps the chest-closest enemy among equal hp values;
					// HighestHp below does the same.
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
				target = enemiesInRange[0];
				break;
			
			case Towers.TargetingMode.LastEnemy:
				target = enemiesInRange[enemiesInRange.Count - 1];
				break;
		}
	}
}
