/*
 * Asset describing one tower type: range, fire rate, damage and upgrade factors, targeting limits,
 * damage type, name and description texts, and firing sound.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu( fileName ="TowerProperties", menuName = "Gameplay/Properties/TowerProperties", order  = 1 )]
public class TowerProperties : ScriptableObject 
{
	public float range;
	public float fireRate = 2.0f;
	public long baseDamage = 1L;
	public float upgradeMultiplier;
	public float rangeUpgrade;
	public float damageUpgradeMultiplier = 0.008f;
	[EnumFlags]
	public EnemyMovementClass canTargetByMovement;
	public Immunity damageType;
	public bool limitedTargetingMode;
	public List<TargetingMode> allowedTargetingMode;
	public string towerName;
	public string towerDescription;
	public AudioClip fireSound;
}
