/*
 * Guardian settings: shield size as a percentage of hitpoints, up to ten times them, and the fixed
 * speed once the shield is broken.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "GuardianProperties", menuName = "Gameplay/Properties/GuardianProperties", order = 1)]
public class GuardianProperties : EnemyProperties
{
    [Range(0, 1000)]
    public int shieldHpPercentageOfGuardianHitpoints;
    public float noShieldSpeed = 0.4f;
}
