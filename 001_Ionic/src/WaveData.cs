/*
 * Unity asset storing a list of wave rules, created from the Create menu.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "WaveData", menuName = "Gameplay/Wave Data", order = 1)]
public class WaveData : ScriptableObject
{
    public List<WaveRule> waveRules;
}
