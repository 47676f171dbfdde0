/*
 * Makes a tower that fires up to three projectiles per shot, one at its current target and up to
 * two at other enemies in range picked at random. Each projectile leaves from the matching firePos
 * entry. The matching projectiles visual is hidden until ShowProjectiles re-enables every entry
 * after half of fireRate.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeatSeeker : Tower {
	public List<Transform> firePos;
	public List<GameObject> projectiles;

	/// <summary>
	/// Does not call base.Fire, so it raises OnFire and OnTowerFired and resets fireTimer itself.
	/// </summary>
	protected override void Fire() {
		ObjectPool pool = PoolManager.GetPool(projectile.gameObject);

		// prepare enemies
		var enemies = new List<Enemy>();
		enemies.Add(target);
		
		// Chosen enemies are removed from a copy, so the tower's enemiesInRange is left intact.
		var enemiesList = new List<Enemy>(enemiesInRange);
		enemiesList.Remove(target);
		
		if (enemiesList.Count > 0) {
			enemies.Add(enemiesList[Random.Range(0, enemiesList.Count)]);
			enemiesList.Remove(enemies[1]);
		}
		
		if (enemiesList.Count > 0) {
			enemies.Add(enemiesList[Random.Range(0, enemiesList.Count)]);
			enemiesList.Remove(enemies[2]);
		}

		// The tower's cell grid coordinates, not its world position.
		var sourceTowerPosition = new Vector2();
		sourceTowerPosition.x = GetComponentInParent<Cell>().x;
		sourceTowerPosition.y = GetComponentInParent<Cell>().y;

		// firePos and projectiles need an entry for each chosen enemy, up to three.
		for (int i = 0; i < enemies.Count; i++) {
			var shootPosition = firePos[i].position;
			shootPosition.z = 0;

			var projectileScript = pool.GetObject().GetComponent<Projectile>();
			projectileScript.Init(gameManager.map.projectiles.transform, pool, enemies[i], GetDamage(), shootPosition, sourceTowerPosition);
			
			projectiles[i].SetActive(false);
		}

		Invoke("ShowProjectiles", fireRate/2);

		OnFire.Invoke();
		OnTowerFired.Invoke(this);

		fireTimer = 0;
	}

	private void ShowProjectiles() {
		projectiles.ForEach(p => {
			p.SetActive(true);
		});
	}
}
