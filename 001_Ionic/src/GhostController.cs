/*
 * Enemy variant whose hit handling repeats the base steps. Two details differ: the frost tint
 * reaches only active child renderers, and death is tested with currentHp <= 0. Damage is applied
 * first, then frost and the health bar; the hit event fires before any Die call. Tap and tower
 * achievements follow as in the base.
 */
using System.Collections.Generic;
using UnityEngine;

public class GhostController : Enemy
{
    /// <summary>
    /// Adds nothing to the base reset.
    /// </summary>
    public override void Init(List<Waypoint> wp, BigInteger currentLevelHp, BigInteger rew, ObjectPool p = null, bool isBoss = false, bool spawnsGem = false)
    {
        base.Init(wp, currentLevelHp, rew, p, isBoss, spawnsGem);
    }

    public override void TakeDamage(BigInteger val, bool crit, DamageSource dmgSource, Vector2 sourceTowerPos = default(Vector2), ProjectileType t = ProjectileType.Normal)
    {
        currentHp -= val;
        if (t == ProjectileType.Frost && immuneTo != Towers.DamageType.Magical)
        {
            speedModifier = 0.5f;
            speedModifierTimer = 0;
            frosty = true;
            // Without includeInactive, hidden child renderers are not tinted; frost expiry in the
            // base still resets the red channel on all of them.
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
            // Truncated to whole percent as in the base: 50 of 200 HP gives 0.25.
            healthBar.SetPercentage(BigInteger.ToInt64(currentHp * 100 / maxHp) / 100.0f);
        }
      
        DamageInfo dInfo;
        dInfo.value = val;
        dInfo.critical = crit;
        dInfo.source = dmgSource;
        OnTookDamageValue.Invoke(dInfo, transform.localPosition, this, sourceTowerPos);
        PlayTakeDamageAnim();

        // Checked after the hit event and the animation, so listeners still see the enemy alive.
        if (currentHp <= 0)
        {
            Die(true);
            if(dmgSource == DamageSource.Tower)
                PlayerData.Instance.MakeAchievementProgress("towerKills", 1);
        }
        if (dmgSource == DamageSource.Tap)
        {
            PlayerData.Instance.MakeAchievementProgress("tapDamage", val);
            if (!tapped)
            {
                tapped = true;
                PlayerData.Instance.MakeAchievementProgress("enemiesTapped", 1);
            }
        }
        else
            PlayerData.Instance.MakeAchievementProgress("towerDamage", val);
    }
}
