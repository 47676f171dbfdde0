/*
 * Centurion enemy damage handling: every hit permanently lowers its speed, down to a floor set in
 * CenturionProperties. It then applies either tower damage or percentage-based tap damage, stores
 * the health percentage truncated to a whole percent, and returns true when the enemy dies. Health
 * bar, frost and damage feedback on the EnemyController run only for hits that leave it alive, and
 * only when visuals are attached.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CenturionData : EnemyData
{
    public CenturionData(EnemyProperties p) : base(p)
    {
    }

    public override bool DoDamage(DamageInfo damage)
    {
        //reduces speed permanently
        this.speed -= (this.properties as CenturionProperties).speedDecreasePerDamageTaken;
        this.speed = Mathf.Max(this.speed, (this.properties as CenturionProperties).minSpeed);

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
            // damagePercentage is scaled by 1000 to keep three decimals in integer math; with 2.5
            // and maxHitpoints 1000 that is 2500*1000/100000 = 25, plus 1 = 26.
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

        // Truncated to a whole percent: 733 of 1000 gives 73300/1000 = 73, then 0.73.
        this.hitpointsPercentage = (int)(this.hitpoints * 100 / this.maxHitpoints) / 100f;

        //is ded
        if (this.hitpoints == 0 || this.hitpoints.Sign == -1)
        {
            return true;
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
