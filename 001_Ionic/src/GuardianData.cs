/*
 * Guardian enemy with a shield that absorbs tower damage before its hitpoints. SetHitpoints sizes
 * the shield from GuardianProperties and has to run before damage, because the shield only counts
 * as up once it has set a positive shield. While the shield is up, tower hits drain it, and a tap
 * removes it outright instead of doing damage. Once the shield is down, damage works as for other
 * enemies and GetSpeed switches to the fixed noShieldSpeed from the properties.
 */
using System.Numerics;
using UnityEngine;

public class GuardianData : EnemyData
{
    private BigInteger shieldHp;
    private BigInteger maxShieldHp;
    private bool shieldUp;
    private float shieldPercentage;

    public GuardianData(EnemyProperties p) : base(p)
    {
    }

    public override void SetHitpoints(BigInteger hp, long bossMultiplier = 1L)
    {
        // Boss guardians scale hp by bossMultiplier, and both maxHitpoints and the shield are
        // derived from the scaled value.
        this.hitpoints = this.isBoss ? hp * bossMultiplier : hp;
        this.maxHitpoints = this.hitpoints;
        this.hitpointsPercentage = 1.0f;
        // The percentage may exceed 100 (its range goes up to 1000): hp 500 at 150 gives a 750
        // shield, with integer division truncating.
        this.shieldHp = this.hitpoints * (this.properties as GuardianProperties).shieldHpPercentageOfGuardianHitpoints / 100;
        this.maxShieldHp = this.shieldHp;
        // A shield of 0 percent (or one that rounds to 0) is down from the start.
        this.shieldUp = this.shieldHp > 0;
        this.shieldPercentage = 1.0f;
    }

    public override bool DoDamage(DamageInfo damage)
    {
        //normal tower damage
        if (damage.source == DamageInfo.DamageSource.Tower)
        {
            if (this.shieldUp)
            {
                // Damage beyond what the shield has left is dropped, not carried into hitpoints,
                // and frost is not applied while the shield holds.
                this.shieldHp -= damage.damage;
                this.shieldHp = BigInteger.Max(0, this.shieldHp);

                // maxShieldHp is positive here because shieldUp is only set true when SetHitpoints
                // finds a positive shield.
                this.shieldPercentage = (int)(this.shieldHp * 100 / this.maxShieldHp) / 100f;

                //shield down, no more HP left
                if (this.shieldHp == 0 || this.shieldHp.Sign == -1)
                {
                    this.shieldUp = false;

                    if (enemyVisuals != null)
                    {
                        enemyVisuals.GetComponent<GuardianEnemyController>().PlayShieldDie();
                    }
                }

                if (enemyVisuals != null)
                {
                    enemyVisuals.GetComponent<GuardianEnemyController>().shieldHealthBar.SetPercentage(this.shieldPercentage);
                }
            }
            else
            {
                this.hitpoints -= damage.damage;

                //apply frost related stuff
                if (damage.projectilesProperties.frostDamage)
                {
                    this.frostTimer = damage.projectilesProperties.frostDuration;
                    this.frostSpeedModifier = damage.projectilesProperties.frostSpeedModifier;
                }

                // Clamping at zero keeps the health bar fraction non-negative before the death
                // check.
                this.hitpoints = BigInteger.Max(0, this.hitpoints);
                this.hitpointsPercentage = (int)(this.hitpoints * 100 / this.maxHitpoints) / 100f;

                //is ded
                if (this.hitpoints == 0 || this.hitpoints.Sign == -1)
                {
                    return true;
                }

                if (enemyVisuals != null)
                {
                    enemyVisuals.GetComponent<EnemyController>().healthbarController.SetPercentage(this.hitpointsPercentage);

                    enemyVisuals.GetComponent<EnemyController>().PlayDamageAnim();
                }
            }
        }
        //taps are treated as percentage damage
        //in this case, the actual damage value is ignored
        else
        {
            //taps

            //if shield up, we remove it instead
            if (this.shieldUp)
            {
                // A tap breaks the whole shield regardless of its remaining hp, deals no damage
                // and does not mark the enemy tapped.
                enemyVisuals.GetComponent<GuardianEnemyController>().PlayShieldDie();
                this.shieldUp = false;
            }
            else
            {
                this.tapped = true;
                int damagePerc = (int)(damage.damagePercentage * 1000);
                // damagePercentage keeps three decimals through the 1000 scale: 5.0 becomes 5000,
                // and 5000*maxHitpoints/100000 is 5% of max.
                this.hitpoints -= (damagePerc * this.maxHitpoints) / 100000;

                //frostFinger damage
                if (damage.coldFinger)
                {
                    this.frostTimer = damage.coldFingerDuration;
                    this.frostSpeedModifier = damage.coldFingerModifier;
                }

                this.hitpoints = BigInteger.Max(0, this.hitpoints);
                this.hitpointsPercentage = (int)(this.hitpoints * 100 / this.maxHitpoints) / 100f;

                //is ded
                if (this.hitpoints == 0 || this.hitpoints.Sign == -1)
                {
                    return true;
                }

                if (enemyVisuals != null)
                {
                    enemyVisuals.GetComponent<EnemyController>().healthbarController.SetPercentage(this.hitpointsPercentage);

                    enemyVisuals.GetComponent<EnemyController>().PlayDamageAnim();
                }
            }
        }

        return false;
    }

    public override float GetSpeed()
    {
        //if didnt remove the shield yet
        if (this.shieldUp)
            return base.GetSpeed();

        // Once the shield is gone, speed comes only from noShieldSpeed, bypassing whatever
        // base.GetSpeed computes.
        return (this.properties as GuardianProperties).noShieldSpeed;
    }
}
