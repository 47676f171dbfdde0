using System;
using System.Numerics;
using UnityEngine;

/// <summary>
/// The slow fields only matter when coldFinger is set, and criticalMultiplier only when isCritical
/// is set. projectilesProperties can be null.
/// </summary>
[Serializable]
public class DamageInfo
{
    public enum DamageSource
    {
        Tower,
        Tap
    }

    //Source of damage
    public DamageSource source;

    //Damage amount
    public BigInteger damage;

    public float damagePercentage;

    //which projectile type (used also for hits, might be missing so no guarantee)
    public ProjectileProperties projectilesProperties;

    //is this dealing cold damage (it will slow enemies)
    public bool coldFinger;

    //how long it will slow
    public float coldFingerDuration;

    //how much it will slow
    public float coldFingerModifier;

    //is this a critical hit
    public bool isCritical;

    //how much more damage is done by a critical hit
    public long criticalMultiplier;
}
