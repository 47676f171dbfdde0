/*
 * Vampire enemy that regenerates health over time unless it was hit recently. DoDamage restarts
 * noRegenTimer from regenDelay, then defers to the base damage logic. DoUpdate runs the base
 * update first, then either counts that timer down or, if the enemy survived and isn't at full
 * health, adds regen capped at maxHitpoints and refreshes the health bar.
 */
using System.Numerics;
using UnityEngine;

public class VampireData : EnemyData
{
    private float noRegenTimer;

    public VampireData(EnemyProperties p) : base(p)
    {
    }

    public override bool DoUpdate(float time)
    {
        bool killed = base.DoUpdate(time);

        if (noRegenTimer > 0)
        {
            noRegenTimer -= time;
        }
        else if (!killed && hitpoints < maxHitpoints)
        {
            // Regen is a whole number of ten-thousandths of max: 5% per second over 0.5 s gives
            // (int)(5*0.5*100) = 250, so maxHitpoints 10000 gains 250.
            hitpoints += (this.maxHitpoints * (int)((this.properties as VampireProperties).hpRegenPercentPerSec * time * 100) / 10000);
            if (hitpoints > maxHitpoints) hitpoints = maxHitpoints;

            this.hitpoints = BigInteger.Max(0, this.hitpoints);
            this.hitpointsPercentage = (int)(this.hitpoints * 100 / this.maxHitpoints) / 100f;

            if (enemyVisuals != null)
            {
                enemyVisuals.GetComponent<EnemyController>().healthbarController.SetPercentage(this.hitpointsPercentage);
            }
        }

        return killed;
    }

    public override bool DoDamage(DamageInfo damage)
    {
        noRegenTimer = ((this.properties as VampireProperties).regenDelay);

        return base.DoDamage(damage);
    }
}
