/*
 * Editor-made asset holding one enemy type's speed, name, movement class, immunity and hit point
 * percentage.
 */
using System;
using UnityEngine;

[CreateAssetMenu( fileName ="EnemyProperties", menuName = "Gameplay/Properties/EnemyProperties", order  = 1 )]
public class EnemyProperties : ScriptableObject {

	public float speed;

	public string enemyName;
	
	public EnemyMovementClass movement;

	public Immunity immunity;

	[Range(0, 1000)]
	public int hpPercentage = 100;
}
