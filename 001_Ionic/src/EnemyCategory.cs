/*
 * An editor-created asset listing the enemy ids that make up one category.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyCategory", menuName = "Gameplay/EnemyCategory", order = 1)]
public class EnemyCategory : ScriptableObject
{
    public List<EnemyId> enemies;
}
