/*
 * Tower asset that adds three fire-rate values: a starting rate, an increase step and a minimum.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BBGunProperties", menuName = "Gameplay/Properties/BBGunProperties", order = 1)]
public class BBGunProperties : TowerProperties
{
    public float startFireRate;
    public float fireRateIncrease;
    public float minFireRate;
}
