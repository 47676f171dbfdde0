/*
 * Centurion enemy asset holding the speed lost per hit and its floor, used by
 * CenturionData.DoDamage.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CenturionProperties", menuName = "Gameplay/Properties/CenturionProperties", order = 1)]
public class CenturionProperties : EnemyProperties
{
    public float minSpeed;
    public float speedDecreasePerDamageTaken;
}
