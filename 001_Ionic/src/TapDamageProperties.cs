using UnityEngine;

/// <summary>
/// Sets how many taps a player has and how fast they refill.
/// </summary>
[CreateAssetMenu(fileName = "TapDamageProperties", menuName = "Gameplay/TapDamageProperties", order = 1)]
public class TapDamageProperties : ScriptableObject
{
    public int capacity; //max number of taps per refill
    public float timeToRefill;
    public int tapsForBaseHpKill;
}
