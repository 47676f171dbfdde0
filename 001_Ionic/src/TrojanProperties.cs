/*
 * Trojan enemy asset with a minimum and maximum number of Snailiens.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TrojanProperties", menuName = "Gameplay/Properties/TrojanProperties", order = 1)]
public class TrojanProperties : EnemyProperties
{
    public int numMinSnailiens = 1;
    public int numMaxSnailiens = 3;
}
