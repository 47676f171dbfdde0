/*
 * Empty asset type that can be created from the Gameplay menu; it holds no data.
 */
using UnityEngine;

[CreateAssetMenu( fileName ="EnemySpawnData", menuName = "Gameplay/EnemySpawnData", order  = 1 )]
public class EnemySpawnData : ScriptableObject {
}
