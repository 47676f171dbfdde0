using UnityEngine;

/// <summary>
/// Leaves fire sound out. The other OnFire listeners still run.
/// </summary>
public class Watchtower : Tower
{
    protected override void PlayFireSound()
    {
        // Watchtowers don't make fire sound
    }
}
