/*
 * Asset of tuning values for one projectile id: speed, plus Inspector-grouped settings for
 * tracking, splash radius and frost slowdown.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ProjectileProperties", menuName = "Gameplay/Properties/ProjectileProperties", order = 1)]
public class ProjectileProperties : ScriptableObject
{
    public ProjectileId id;
    public float speed;

    [Header("Tracker")]
    public float acceleration;
    public float distanceMultiplier;

    [Header("Splash")]
    public bool splashDamage;
    public float splashRadius;

    [Header("Frost")]
    public bool frostDamage;
    public float frostDuration;
    public float frostSpeedModifier;
}
