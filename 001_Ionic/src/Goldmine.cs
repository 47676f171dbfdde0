/*
 * Makes a tower that earns coins instead of attacking. It listens to the game manager's
 * enemy-damage event from Start until OnDestroy. Each event whose source sits on an orthogonally
 * adjacent grid cell adds currentDamage to the player's coins and shows floating money text.
 */
using UnityEngine;

public class Goldmine : Tower {
	protected override void Start () {
        base.Start();
        gameManager.EnemyTookDamageTrigger.AddListener(EnemyTookDamage);
    }

	void OnDestroy () {
		if (gameManager != null) gameManager.EnemyTookDamageTrigger.RemoveListener(EnemyTookDamage);
	}

	public void EnemyTookDamage(BigInteger val, Vector3 pos, Vector2 sourceTowerPos) {
		var myX = GetComponentInParent<Cell>().x;
		var myY = GetComponentInParent<Cell>().y;

		var sepX = (int) sourceTowerPos.x;
		var sepY = (int) sourceTowerPos.y;

		// Manhattan distance of exactly 1: a mine at (3,4) pays for a source at (3,5) but not for
		// (4,5) or its own cell.
		if (Mathf.Abs(myX - sepX) + Mathf.Abs(myY - sepY) == 1) {
			PlayerData.Instance.Coins += currentDamage;
			SpawnText(currentDamage);
		}
	}

    /// <summary>
    /// Replaces the base LateUpdate without calling it, so only ResetPosition and HandleInput run.
    /// </summary>
    protected override void LateUpdate() {
		ResetPosition();
		HandleInput();

		if (paused) return;
	}

	public void SpawnText(BigInteger val) {
		if (gameManager.moneyTextPrefab != null) {
			ObjectPool pool = PoolManager.GetPool(gameManager.moneyTextPrefab);
			var go = pool.GetObject();
			
			GoldTextController gt = go.GetComponent<GoldTextController>();
			gt.Init(pool, val);

			go.transform.SetParent(gameManager.map.texts.transform, false);
			go.transform.localPosition = transform.position + new Vector3(Random.Range(-0.2f, 0.2f), 0, 0);
		}
	}
}
