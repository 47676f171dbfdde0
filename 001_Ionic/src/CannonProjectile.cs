/*
 * Deals splash damage for a cannon shell: each spawned enemy within splashRadius of the
 * projectile, measured in 3D, takes its damage unless its targetedBy is Air or it is
 * tower-ignored.
 */
using UnityEngine;

public class CannonProjectile : Projectile {
	public float splashRadius;

	protected override void DoDamage() {
		var enemies = gameManager.currentSpawnedEnemies;
		
		if (enemies != null) {
			foreach (var enemy in enemies) {
				if (Vector3.Distance(transform.position, enemy.transform.position) < splashRadius) {
					if (enemy.targetedBy == Towers.TargetType.Air) continue;

					if (enemy.towerIgnored) continue;

					enemy.TakeDamage(damage,false, DamageSource.Tower, sourceTowerPosition, damageType);
				}
			}
		}
	}
}
