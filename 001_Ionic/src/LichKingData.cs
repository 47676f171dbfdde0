/*
 * Lich King enemy that revives after dying until its death count reaches numRevives. A lethal hit
 * that isn't the last makes it untargetable and untappable, shows the tombstone and starts
 * reviveTimer. DoUpdate then only counts the timer down, skipping the base update and returning
 * false; when the timer runs out, Revive restores a percentage of max hitpoints and the body
 * visuals. A reviveTimer below zero means it is not reviving, which LichKingEnemyController.Init
 * reads to choose the visuals.
 */
using System.Numerics;
using UnityEngine;

public class LichKingData : EnemyData
{
    private int numDeaths;
    public float reviveTimer;

    public LichKingData(EnemyProperties p) : base(p)
    {
        numDeaths = 0;
        // A negative value marks "not reviving"; Init shows the body only while the timer is below
        // zero.
        reviveTimer = -1;
        untargetable = false;
    }

    public override bool DoUpdate(float time)
    {
        if (reviveTimer > 0)
        {
            reviveTimer -= time;

            // After expiry the timer stays at or below zero, so later updates fall through to
            // base.DoUpdate.
            if (reviveTimer <= 0)
            {
                Revive();
                untargetable = false;
                untappable = false;
            }

            return false;
        }

        return base.DoUpdate(time);
    }

    void Revive()
    {
        // Max 1000 at reviveHpPercentage 50 gives 500; hitpoints is replaced, not added to.
        this.hitpoints = this.maxHitpoints * ((this.properties as LichKingProperties).reviveHpPercentage) / 100;
        this.hitpointsPercentage = (int)(this.hitpoints * 100 / this.maxHitpoints) / 100f;
        if (enemyVisuals != null)
        {
            enemyVisuals.GetComponent<EnemyController>().healthbarController.SetPercentage(this.hitpointsPercentage);
            enemyVisuals.GetComponent<EnemyController>().enemyVisuals.SetActive(true);
            enemyVisuals.GetComponent<LichKingEnemyController>().tombstone.SetActive(false);
        }
    }

    public override bool DoDamage(DamageInfo damage)
    {
		//normal tower damage
		if (damage.source == DamageInfo.DamageSource.Tower)
        {
            this.hitpoints -= damage.damage;

            //apply frost related stuff
            if (damage.projectilesProperties.frostDamage)
            {
                this.frostTimer = damage.projectilesProperties.frostDuration;
                this.frostSpeedModifier = damage.projectilesProperties.frostSpeedModifier;
            }
        }
        //taps are treated as percentage damage
        //in this case, the actual damage value is ignored
        else
        {
            //taps
            this.tapped = true;
            // Taps take three-decimal percentages of max, plus one: 2.5 on max 1000 gives 25 + 1 =
            // 26.
            BigInteger damageFromTaps = ((int)(damage.damagePercentage * 1000) * this.maxHitpoints) / 100000 + 1;
            if (damageFromTaps == 0) damageFromTaps = 1;
            this.hitpoints -= damageFromTaps;

            //frostFinger damage
            if (damage.coldFinger)
            {
                this.frostTimer = damage.coldFingerDuration;
                this.frostSpeedModifier = damage.coldFingerModifier;
            }
        }

        this.hitpoints = BigInteger.Max(0, this.hitpoints);
        // The health bar value is truncated to a whole percent, so 499 of 1000 shows 0.49.
        this.hitpointsPercentage = (int)(this.hitpoints * 100 / this.maxHitpoints) / 100f;

        //is ded
        if (this.hitpoints == 0 || this.hitpoints.Sign == -1)
        {
            this.numDeaths += 1;
            // numDeaths counts the final death too, so numRevives 2 means one revive: the first
            // death gives 1, and the second gives 2 and returns true.
            if (this.numDeaths >= (this.properties as LichKingProperties).numRevives)
            {
                return true;
            }
            else
            {
                this.untargetable = true;
                this.untappable = true;
                this.reviveTimer = (this.properties as LichKingProperties).reviveTimer;
                if (enemyVisuals != null)
                {
                    enemyVisuals.GetComponent<EnemyController>().enemyVisuals.SetActive(false);
                    enemyVisuals.GetComponent<LichKingEnemyController>().tombstone.SetActive(true);
                }

                // Returning false keeps the enemy alive for the caller while it waits to revive.
                return false;
            }
        }

        if (enemyVisuals != null)
        {
            enemyVisuals.GetComponent<EnemyController>().healthbarController.SetPercentage(this.hitpointsPercentage);

            if ((damage.source == DamageInfo.DamageSource.Tower && damage.projectilesProperties.frostDamage) || damage.coldFinger)
            {
                float duration = damage.coldFinger ? damage.coldFingerDuration : damage.projectilesProperties.frostDuration;
                enemyVisuals.GetComponent<EnemyController>().PlayFrostAnim(duration);
            }

            enemyVisuals.GetComponent<EnemyController>().PlayDamageAnim();
        }

        return false;
    }
}
