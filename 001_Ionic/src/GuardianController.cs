/*
 * Shielded enemy. Init raises the shield, sets shieldSpeed and marks it towerIgnored. The first
 * hit of any kind drops the shield and switches to noShieldSpeed. The hit also clears towerIgnored
 * and then resolves damage much like the base. Because speed lives on the component, Init must
 * restore it for pooled reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuardianController : Enemy
{
    public GameObject shield;
    public GameObject shieldAnim;

    public float shieldSpeed;
    public float noShieldSpeed;

    /// <summary>
    /// Every hit, tap or tower, repeats the shield drop and speed change and adds one to
    /// enemiesTapped; unlike the base, no tapped check limits that count.
    /// </summary>
    public override void TakeDamage(BigInteger val, bool crit, DamageSource dmgSource, Vector2 sourceTowerPos = default(Vector2), ProjectileType t = ProjectileType.Normal)
    {
        shield.gameObject.SetActive(false);
        shieldAnim.SetActive(true);
        tapped = true;
        towerIgnored = false;
        speed = noShieldSpeed;
        PlayerData.Instance.MakeAchievementProgress("enemiesTapped", 1);
        // Damage achievements are recorded before HP changes, so they count even for the hit that
        // kills.
        if (dmgSource == DamageSource.Tap)
            PlayerData.Instance.MakeAchievementProgress("tapDamage", val);
        else
            PlayerData.Instance.MakeAchievementProgress("towerDamage", val);
        currentHp -= val;
        if (t == ProjectileType.Frost && immuneTo != Towers.DamageType.Magical)
        {
            speedModifier = 0.5f;
            speedModifierTimer = 0;
            frosty = true;
            // Only active child renderers take the frost tint, as in GhostController.
            SpriteRenderer[] rends = skin.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer r in rends)
            {
                Color c = r.color;
                c.r = 0.5f;
                r.color = c;
            }
        }
        if (!currentHp.IsNegative)
        {
            healthBar.SetPercentage(BigInteger.ToInt64(currentHp * 100 / maxHp) / 100.0f);
        }

        DamageInfo dInfo;
        dInfo.value = val;
        dInfo.critical = crit;
        dInfo.source = dmgSource;
        OnTookDamageValue.Invoke(dInfo, transform.localPosition, this, sourceTowerPos);
        PlayTakeDamageAnim();

        // Death comes after the hit event, so the damage listener runs while the enemy is still
        // active.
        if (currentHp <= 0)
        {
            Die(true);
            if (dmgSource == DamageSource.Tower)
                PlayerData.Instance.MakeAchievementProgress("towerKills", 1);
        }
    }

    /// <summary>
    /// The base Init does not touch the shield or the speed, so both are restored after it.
    /// </summary>
    public override void Init(List<Waypoint> wp, BigInteger currentLevelHp, BigInteger rew, ObjectPool p = null, bool isBoss = false, bool spawnsGem = false)
    {
        base.Init(wp, currentLevelHp, rew, p, isBoss, spawnsGem);
        shield.SetActive(true);
        shieldAnim.SetActive(false);
        speed = shieldSpeed;
        // Set after base.Init, which would otherwise reset it to false.
        towerIgnored = true;
    }
}
