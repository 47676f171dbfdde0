/*
 * Asset holding an editable list of SpawnRule entries, created from the Gameplay menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SpawnRules", menuName = "Gameplay/SpawnRules", order = 1)]
public class SpawnRules : ScriptableObject
{
    public List<SpawnRule> rules;
}
