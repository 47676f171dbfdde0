/*
 * Editor asset gathering the prefabs for gameplay visuals: damage and creep text variants as
 * lists, plus single prefabs for explosion, coin, ruby, stun, teleport, map text and coin text.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "VisualsCollection", menuName = "Gameplay/Collection/VisualsCollection", order = 1)]
public class VisualsCollection : ScriptableObject
{
    public List<GameObject> damageTextPrefabs;
    public GameObject explosionPrefab;
    public GameObject coinPrefab;
    public GameObject rubyPrefab;
    public GameObject stunPrefab;
    public GameObject teleportPrefab;
    public GameObject mapTextPrefab;
    public GameObject coinTextPrefab;
    public List<GameObject> creepTextPrefabs;
}
