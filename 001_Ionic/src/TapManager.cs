/*
 * Turns mouse-button taps into player attacks. Each tap is converted to a world point and every 2D
 * collider there is gathered. Up to maxEnemyHits enemies get a tap image and damage through
 * coroutines, and a shadow combo adds a second hit 0.2s later. Coins and gems under the tap are
 * sent moving. UpdateSkillsData caches the saved skill levels into the private fields that
 * DealDamage reads for crit, frost, theft, stun, bonus, fiery fingers, knockback and teleport.
 * lastTapped carries the enemies from one hit tap to the next so their consecutiveTaps streaks can
 * grow or reset.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TapManager : MonoBehaviour {
	private GameManager gameManager;
	private SoundManager soundManager;

	public List<GameObject> playerTapPrefabs;
	public GameObject stunPrefab;
	public GameObject teleportPrefab;

	/// <summary>
	/// Enemies hit by the most recent tap that hit any enemy.
	/// </summary>
	private List<Enemy> lastTapped;

	/// <summary>
	/// Last fiery-fingers damage, one value shared by all enemies rather than kept per enemy.
	/// </summary>
	private BigInteger prevDamage;

	private void Start() {
		gameManager = FindObjectOfType<GameManager>();
		soundManager = FindObjectOfType<SoundManager>();

		lastTapped = new List<Enemy>();

		// Damage and upgrade cost start from the saved damage level; UpgradeDamage then grows them
		// step by step.
		damage = gameManager.gameplaySettings.GetDamageForLevel(PlayerData.Instance.DamageLevel);
		damageUpgradeCost = gameManager.gameplaySettings.GetDamageUpgradeCost(PlayerData.Instance.DamageLevel);

		UpdateSkillsData();
	}

	private void Update() {
		if (Input.GetMouseButtonDown(0)) {
			CheckCollision(Input.mousePosition);
		}
	}

	#region Public methods

	public void UpgradeDamage() {
		PlayerData.Instance.DamageLevel++;
		// Fixed-point multiply on BigInteger: with damage 200, damageMultiplier 0.5 and
		// damageBonus 5, 200 × 1500 / 1000 = 300, plus 5 gives 305; the division truncates.
		damage *= (int) ((1 + gameManager.gameplaySettings.damageMultiplier) * 1000f);
		damage /= 1000;
		damage += (int) gameManager.gameplaySettings.damageBonus;
		
		// The cost grows the same way with its own multiplier and bonus.
		damageUpgradeCost *= (int) ((1 + gameManager.gameplaySettings.damageUpgradeMultiplier) * 1000f);
		damageUpgradeCost /= 1000;
		damageUpgradeCost += (int) gameManager.gameplaySettings.damageUpgradeBonus;
	}

	public BigInteger GetDamageUpgrade() {
		BigInteger dmg = damage;
		// Computes only the increase: with damage 200, multiplier 0.5 and bonus 5 it gives 200 ×
		// 500 / 1000 + 5 = 105, matching the 305 − 200 that UpgradeDamage adds in that case.
		dmg *= (int) (gameManager.gameplaySettings.damageMultiplier * 1000f);
		dmg /= 1000;
		dmg += (int) gameManager.gameplaySettings.damageBonus;

		return dmg;
	}

	public void UpdateTapData() {
		UpdateSkillsData();
	}

	public void UpdateDamage() {
		// Overwrites the value UpgradeDamage built step by step with the one derived from the
		// level.
		damage = gameManager.gameplaySettings.GetDamageForLevel(PlayerData.Instance.DamageLevel);
	}

	public void UpdateSkillsData() {
		// get and set penetration
		Skill penetrationSkill = PlayerData.Instance.GetSkill("penetration");
		// Each skill reads values at its current level, so values needs an entry for every
		// reachable level; level 0 or below turns a skill off. The chances are percentages
		// compared against Random.Range(0, 100).
		maxEnemyHits = penetrationSkill.level <= 0 ? 1 : (int)penetrationSkill.values[penetrationSkill.level];
		
		// critical chance
		Skill critChanceSkill = PlayerData.Instance.GetSkill("criticalChance");
		canCrit = critChanceSkill.level > 0;
		critChance = !canCrit ? 0 : critChanceSkill.values[critChanceSkill.level];
	
		// critical damage
		Skill critDamageSkill = PlayerData.Instance.GetSkill("criticalDamage");
		// Stored as percents: a value of 150 gives a 1.5 damage multiplier, and with the skill off
		// the multiplier is 1.
		critValue = critDamageSkill.level <= 0 ? 1 : critDamageSkill.values[critDamageSkill.level] / 100f;
		
		// cold fingers
		Skill coldFingersSkill = PlayerData.Instance.GetSkill("coldFingers");
		canFrost = coldFingersSkill.level > 0;
		frostChance = !canFrost ? 0 : coldFingersSkill.values[coldFingersSkill.level];
		
		// coin thief
		Skill coinThiefSkill = PlayerData.Instance.GetSkill("coinThief");
		stealCoins = coinThiefSkill.level > 0;
		stealChance = !stealCoins ? 0 : coinThiefSkill.values[coinThiefSkill.level];
		
		// diamond thief
		Skill diamondThiefSkill = PlayerData.Instance.GetSkill("diamondThief");
		stealGem = diamondThiefSkill.level > 0;
		stealGemPercentage = !stealGem ? 0 : diamondThiefSkill.values[diamondThiefSkill.level];
		
		// shadow combo
		Skill shadowComboSkill = PlayerData.Instance.GetSkill("shadowCombo");
		canShadowCombo = shadowComboSkill.level > 0;
		// Read even at level 0, so values[0] must exist; canShadowCombo keeps it unused then.
		shadowComboChance = shadowComboSkill.values[shadowComboSkill.level];
		
		// stun
		Skill stunSkill = PlayerData.Instance.GetSkill("stun");
		canStun = stunSkill.level > 0;
		stunChance = !canStun ? 0 : stunSkill.values[stunSkill.level];
		
		// teleportation
		Skill teleportationSkill = PlayerData.Instance.GetSkill("teleportation");
		canTeleport = teleportationSkill.level > 0;
		teleportChance = !canTeleport ? 0 : teleportationSkill.values[teleportationSkill.level];
		
		// knockback
		Skill knockbackSkill = PlayerData.Instance.GetSkill("knockback");
		canKnockback = knockbackSkill.level > 0;
		knockBackChance = !canKnockback ? 0 : knockbackSkill.values[knockbackSkill.level];
		
		// fiery fingers
		Skill fieryFingersSkill = PlayerData.Instance.GetSkill("fieryFingers");
		fieryFingers = fieryFingersSkill.level > 0;
		// A value of 20 becomes 0.2, a 20% rise per consecutive tap.
		fieryFingersPercentage = !fieryFingers ? 0 : fieryFingersSkill.values[fieryFingersSkill.level] / 100f;
		
		// bonus damage
		Skill bonusDamageSkill = PlayerData.Instance.GetSkill("bonusDamage");
		dealBonusDamage = bonusDamageSkill.level > 0;
		bonusDamagePercentage = !dealBonusDamage ? 0 : bonusDamageSkill.values[bonusDamageSkill.level] / 100f;
	}

	#endregion

	#region Private methods

	private int maxEnemyHits;
	private bool canCrit;
	private float critChance;
	private float critValue;
	
	private bool canFrost;
	private float frostChance;
	
	private bool stealCoins;
	private float stealChance;
	
	private bool stealGem;
	private float stealGemPercentage;
	
	private bool canShadowCombo;
	private float shadowComboChance;

	private bool canStun;
	private float stunChance;

	private bool canTeleport;
	private float teleportChance;

	private bool canKnockback;
	private float knockBackChance;
	
	private bool fieryFingers;
	private float fieryFingersPercentage;

	private bool dealBonusDamage;
	private float bonusDamagePercentage;

	public BigInteger damage;
	public BigInteger damageUpgradeCost;

	private void CheckCollision(Vector3 pos) {
		var worldPos = Camera.main.ScreenToWorldPoint(pos);
		var tapPoint = new Vector2(worldPos.x, worldPos.y);
		var hits = Physics2D.OverlapPointAll(tapPoint);

		// Rolled once per tap, so every enemy under this tap shares the result.
		var doShadowCombo = canShadowCombo && Random.Range(0f, 100f) < shadowComboChance;
		
		List<Enemy> newlyTapped = new List<Enemy>();

		// Only enemies count toward the penetration limit; coins and gems are handled regardless.
		// With maxEnemyHits 2 and three overlapping enemies, only the first two enemy colliders
		// returned are hit.
		var numMaxHits = (long) maxEnemyHits;
		hits.ToList().ForEach(hit => {
			if (hit) {
				if (numMaxHits > 0) {
					// HANDLE ENEMY HITS
					Enemy enemy = hit.GetComponent<Enemy>();

					if (enemy != null) {
						newlyTapped.Add(enemy);
						
						// increase consecutive taps by 1 if enemy was already tapped on previous click
						if (lastTapped.Contains(enemy)) {
							// Incremented before the damage coroutines run, so DealDamage already
							// sees the new streak.
							enemy.consecutiveTaps++;
						}
						
						StartCoroutine(SpawnTapImage(worldPos));
						StartCoroutine(HandleEnemyHit(enemy));

						// The combo hits the same enemy again 0.2s later and, for an enemy in
						// lastTapped, adds a second step to its streak.
						if (doShadowCombo) {
							// increase consecutive taps by 1 if enemy was already tapped on previous click
							if (lastTapped.Contains(enemy)) {
								enemy.consecutiveTaps++;
							}
							StartCoroutine(SpawnTapImage(worldPos, 0.2f)); // total time to deal damage for one enemy should be 0.2s
							StartCoroutine(HandleEnemyHit(enemy, 0.2f));
						}

						numMaxHits--;
					}
				}

				if (hit.tag == "coin") {
					// get parent of parent since the hit is coinSprite and has parent "CoinPrefab(Clone)" which itself has "Wings" parent
					CoinController coin = hit.transform.parent.parent.GetComponent<CoinController>();
					if (coin != null) {
						coin.Move();
					}
				}

				if (hit.tag == "gem") {
					// get parent of parent since the hit is the gem sprite
					GemController gem = hit.transform.parent.parent.GetComponent<GemController>();
					if (gem != null) {
						gem.Move();
					}
				}
			}
		});

		// Runs once after every collider under the tap is handled; enemies drop out of lastTapped
		// only on a tap that hits at least one enemy.
		if (newlyTapped.Count > 0) {
			// reset consecutive taps on enemies missed during previous tap
			lastTapped.RemoveAll(e => {
				// If the previous tap hit A and B and this one hits only B, A's streak drops to 0
				// and A leaves the list while B stays.
				if (newlyTapped.Contains(e)) {
					return false;
				} else {
					e.consecutiveTaps = 0;
					return true;
				}
			});

			// remember enemies hit by this tap
			newlyTapped.ForEach(e => {
				if (!lastTapped.Contains(e)) {
					lastTapped.Add(e);
				}
			});
		}
	}

	/// <summary>
	/// Shows a randomly chosen and randomly flipped tap sprite at the tap point after delay,
	/// returns it to its pool 0.1s later and plays the hit sound.
	/// </summary>
	public IEnumerator SpawnTapImage(Vector3 location, float delay = 0f) {
		// timer for consecutive taps animations
		yield return new WaitForSeconds(delay);
		
		// get and spawn random avatar
		var randomTap = playerTapPrefabs[Random.Range(0, playerTapPrefabs.Count)];
		var pool = PoolManager.GetPool(randomTap);

		var tap = pool.GetObject();
		tap.transform.SetParent(gameManager.map.coins.transform, false);
        
        var pos = location;
        pos.z = 0;

        tap.GetComponent<SpriteRenderer>().flipX = Random.Range(0, 1f) > 0.5f ? true : false;
		tap.GetComponent<SpriteRenderer>().flipY = Random.Range(0, 1f) > 0.5f ? true : false;

		tap.transform.localPosition = pos;
    
        // hide in some time
        StartCoroutine(Hide(tap, pool, 0.1f));
        
        soundManager.PlayEnemyHit();
	}

	private IEnumerator Hide(GameObject tap, ObjectPool pool, float delay) {
		yield return new WaitForSeconds(delay);
		pool.ReturnObject(tap);
	}

	/// <summary>
	/// Applies tap effects in a fixed order: crit, frost flag, coin and gem theft, stun, bonus
	/// damage, fiery fingers, then the damage itself; knockback and teleport are rolled only if the
	/// enemy survives.
	/// </summary>
	private void DealDamage(Enemy enemy) {
		var isCrit = false;
		var isFrostHit = false;

		var dmg = damage;
		if (canCrit && Random.Range(0f, 100f) < critChance) {
			// With damage 100 and critValue 1.5: 100 × 1500 / 1000 = 150.
			dmg *= (int) (critValue * 1000f);
			dmg /= 1000;
			isCrit = true;
		}

		if (canFrost && Random.Range(0f, 100f) < frostChance) {
			isFrostHit = true;
		}

		if (stealCoins && Random.Range(0f, 100f) < stealChance) {
			var coinReward = gameManager.GetAdjustedReward(enemy.reward);
			// Theft drops at least one coin even when the adjusted reward is below 1.
			if (coinReward < 1) {
				coinReward = 1;
			}

			gameManager.SpawnCoin(enemy.transform.position, coinReward);
		}

		if (stealGem && Random.Range(0f, 100f) < stealGemPercentage) {
			gameManager.SpawnGem(enemy.transform.position);
		}

		if (canStun && Random.Range(0f, 100f) < stunChance) {
			enemy.Stun(gameManager.gameplaySettings.stunDuration);
			SpawnStunPrefab(enemy);
		}
		
		if (dealBonusDamage) {
			dmg *= (int) ((1 + bonusDamagePercentage) * 1000f);
			dmg /= 1000;
		}

		// With fieryFingersPercentage 0.2, a first tap of 100 stores 100; the next consecutive tap
		// deals 100 × 1200 / 1000 = 120, then 144. On consecutive taps dmg is rebuilt from
		// prevDamage, replacing the crit and bonus results above.
		if (fieryFingers) {
			if (enemy.consecutiveTaps == 0) {
				prevDamage = dmg;
			} else {
				dmg = prevDamage * (int) ((1 + fieryFingersPercentage) * 1000f);
				dmg /= 1000;
				// Forces growth of at least 1 when truncation would stall it: from 3, 3 × 1200 /
				// 1000 = 3, so 4 is used.
				if (prevDamage + 1 > dmg) {
					dmg = prevDamage + 1;
				}

				prevDamage = dmg;
			}
		}

		enemy.TakeDamage(dmg, isCrit, DamageSource.Tap, new Vector2(), isFrostHit ? ProjectileType.Frost : ProjectileType.Normal );

		if (enemy.currentHp > 0) {
			if (canKnockback && Random.Range(0f, 100f) < knockBackChance) {
				enemy.Knockback(gameManager.gameplaySettings.knockBackDistance);
			}

			if (canTeleport && Random.Range(0f, 100f) < teleportChance) {
				SpawnTeleportPrefab(enemy);
			}
		}
	}

	/// <summary>
	/// Leaves the effect half the enemy's collider height above its current spot, then sends the
	/// enemy back to the first waypoint heading for waypoint 1, with its skin's x scale made
	/// positive.
	/// </summary>
	public void SpawnTeleportPrefab(Enemy enemy) {
		ObjectPool pool = PoolManager.GetPool(teleportPrefab);
		var teleportObj = pool.GetObject();
		teleportObj.transform.SetParent(gameManager.map.coins.transform, false);
		
		teleportObj.transform.position = Vector3.zero;
		var offset = new Vector3(0, enemy.GetComponent<BoxCollider2D>().size.y / 2, 0);
		teleportObj.transform.localPosition = enemy.transform.position + offset;

		TeleportController teleportController = teleportObj.GetComponentInChildren<TeleportController>();
		teleportController.Init(pool, enemy);

		enemy.transform.position = gameManager.map.waypoints[0].transform.position;
		enemy.targetWaypoint = 1;
		enemy.skin.transform.localScale = new Vector3(Mathf.Abs(enemy.skin.transform.localScale.x), enemy.skin.transform.localScale.y, enemy.skin.transform.localScale.z);
	}

	/// <summary>
	/// Places the stun effect half the enemy's collider height above it.
	/// </summary>
	public void SpawnStunPrefab(Enemy enemy) {
		ObjectPool pool = PoolManager.GetPool(stunPrefab);
		var stunObj = pool.GetObject();
		stunObj.transform.SetParent(gameManager.map.coins.transform, false);
		
		stunObj.transform.position = Vector3.zero;
		var offset = new Vector3(0, enemy.GetComponent<BoxCollider2D>().size.y * .5f, 0);
		stunObj.transform.localPosition = enemy.transform.position + offset;

		StunController stunController = stunObj.GetComponent<StunController>();
		stunController.Init(pool, 2.0f);
	}

	#endregion

	#region Coroutines

	/// <summary>
	/// The delay lets the shadow combo hit land after the first one.
	/// </summary>
	public IEnumerator HandleEnemyHit(Enemy enemy, float delay = 0f) {
		// wait for delay
		yield return new WaitForSeconds(delay);
		
		// deal damage
		DealDamage(enemy);
	}

	#endregion
}
