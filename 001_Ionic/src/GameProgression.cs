/*
 * Asset that groups the list of worlds with the default gameplay, enemy, tower, projectile,
 * visuals, wave, pricing and tap damage data sets; it is created from the Gameplay menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu( fileName ="GameProgression", menuName = "Gameplay/GameProgression", order  = 1 )]
public class GameProgression : ScriptableObject 
{
	public List<WorldData> worlds;
	public GameplayData defaultGameplayData;
	public EnemyCollection defaultEnemyCollection;
	public TowerCollection defaultTowerCollection;
	public ProjectileCollection defaultProjectileCollection;
	public VisualsCollection defaultVisualsCollection;
	public WaveData defaultWaveData;
	public PricingData defaultPricingData;
	public TapDamageProperties defaultTapDamageProperties;
}
