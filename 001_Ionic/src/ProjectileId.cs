/*
 * Serializable list of projectile kinds, with Default as zero so that unset fields read as
 * Default.
 */
using UnityEngine;

[System.Serializable]
public enum ProjectileId {
    Default,
    Cannon,
    Frost,
    Tracker,
    TinyTracker,
    Crossbow,
    Watchtower
}
