/*
 * Tests of tapping enemies on screen: tap damage and charges, the Guardian's shield, the tap
 * skills, and dropped coins. Each test boots anew with Enter and taps through HostGame. Front
 * picks the visible enemy nearest its objective. TapWithSkill sets the first upgrade level of all
 * seven skills to a chance of 100 in the shared upgrades asset, then loads just the one skill it
 * is given, so edits to that asset stay in place for the rest of the test.
 */
using System.Linq;
using System.Numerics;
using UnityEngine;
using Xunit;

public class TapTests
{
    // The level's pin, then Play on its pregame popup, as the player enters it from the map; its first wave is on screen.
    static GameplaySimulator Enter(string pin, string save = null)
    {
        GlobalManager global = BootTests.BootOnMap(save);
        // Level 2's pin is only clicked after a crown is added.
        if (pin == "Pin 1-2")
        {
            HostGame.Call("GlobalManager", "AddCrowns", "1");
        }
        HostGame.Click(pin);
        HostGame.Wait(0.5f);
        HostGame.Click("playButton");
        HostGame.Wait(3);
        return global.activeSimulator;
    }

    // The front enemy on screen.
    static EnemyData Front(GameplaySimulator level) => level.GetEnemies().Where(e => e.enemyVisuals.activeSelf).OrderBy(e => e.GetDistanceToObjective()).First();

    // Taps above the enemy's middle, on its box but off the coin it drops there.
    static void Kill(GameplaySimulator level, EnemyData enemy)
    {
        // Taps until the enemy leaves the list, with no cap on the number of taps.
        while (level.GetEnemies().Contains(enemy))
        {
            HostGame.Tap(enemy.position + new Vector2(0, 0.4f));
        }
    }

    [Fact]
    public void TapDealsItsShareOfHpForACharge_WithNoChargeLeftItDoesNothingAndTheHintShows_ChargesRefill()
    {
        GameplaySimulator level = Enter("Pin 1-1");
        EnemyData snail = Front(level);
        // The tap hits the front enemy; the screen then shows the damage number and the remaining
        // health on its bar.
        HostGame.Tap(snail.position);
        // tapsForBaseHpKill 5 at hpPercentage 100: a fifth of the max HP, plus 1.
        Assert.Equal(snail.maxHitpoints - (snail.maxHitpoints / 5 + 1), snail.hitpoints);
        Assert.Contains("UI/TapDamage/number: 9", HostGame.Screen());
        Assert.Contains(System.FormattableString.Invariant($"Snailien(Clone) at ({snail.position.x:0.00}, {snail.position.y:0.00}) healthbar 75%"), HostGame.Screen());

        // Uses up every charge on whichever enemy is in front.
        while (level.tapDamage.currentCapacity > 0)
        {
            HostGame.Tap(Front(level).position);
        }
        EnemyData enemy = Front(level);
        BigInteger hp = enemy.hitpoints;
        HostGame.Tap(enemy.position);
        // A tap with no charge leaves the hitpoints unchanged and shows the empty and no-taps
        // texts.
        Assert.Equal(hp, enemy.hitpoints);
        Assert.Contains("UI/tapacitor/text: Tapacitor empty", HostGame.Screen());
        Assert.Contains("UI/tapacitorTutorial/text: No taps left", HostGame.Screen());

        // After one refill period exactly one charge is back, and a tap deals damage again.
        HostGame.Wait(level.tapDamageProperties.timeToRefill);
        Assert.Equal(1, level.tapDamage.currentCapacity);
        HostGame.Tap(enemy.position);
        Assert.True(enemy.hitpoints < hp);
    }

    [Fact]
    public void GuardiansFirstTapStripsItsShieldAndTheNextDealsDamage()
    {
        GameplaySimulator level = Enter("Pin 1-2");
        EnemyData guardian = level.GetEnemies().First(e => e.id == EnemyId.Guardian);
        HostGame.Tap(guardian.position);
        // The first tap leaves the hitpoints full, hides the shield bar and switches to the
        // no-shield speed.
        Assert.Equal(guardian.maxHitpoints, guardian.hitpoints);
        Assert.False(guardian.enemyVisuals.GetComponent<GuardianEnemyController>().shieldHealthBar.gameObject.activeSelf);
        Assert.Equal((guardian.properties as GuardianProperties).noShieldSpeed, guardian.GetSpeed());
        HostGame.Tap(guardian.position);
        Assert.True(guardian.hitpoints < guardian.maxHitpoints);
    }

    [Fact]
    public void EachTapSkillTakesEffectAtTheChanceOfItsUpgradeLevel()
    {
        (GameplaySimulator level, EnemyData enemy, float distance) = TapWithSkill("ik");
        Assert.DoesNotContain(enemy, level.GetEnemies());
        Assert.Contains("INSTAKILL!!", HostGame.Screen());

        (level, enemy, distance) = TapWithSkill("st");
        Vector2 stunnedAt = enemy.position;
        HostGame.Frames(10);
        Assert.True(enemy.Stunned && enemy.position == stunnedAt);
        Assert.Contains("STUN!", HostGame.Screen());

        // Cold fingers: slowed, and hit for one share like any tap.
        (level, enemy, distance) = TapWithSkill("cf");
        Assert.True(enemy.Frozen);
        Assert.Equal(enemy.maxHitpoints - (enemy.maxHitpoints / 5 + 1), enemy.hitpoints);

        // Teleport: hidden, then shown again at a point of the path it had passed.
        (level, enemy, distance) = TapWithSkill("tp");
        Assert.False(enemy.enemyVisuals.activeSelf);
        for (int i = 0; i < 60 && !enemy.enemyVisuals.activeSelf; i++)
        {
            HostGame.Frames(1);
        }
        // After the teleport the enemy is no closer to its objective than before, within 0.1.
        Assert.True(enemy.enemyVisuals.activeSelf && enemy.GetDistanceToObjective() > distance - 0.1f);

        (level, enemy, distance) = TapWithSkill("kb");
        HostGame.Frames(5);
        Assert.True(enemy.GetDistanceToObjective() > distance);
        Assert.Contains("KNOCKBACK!", HostGame.Screen());

        (level, enemy, distance) = TapWithSkill("rt");
        Assert.Contains("Ruby(Clone)", HostGame.Screen());
        HostGame.Wait(CoinController.coinWaitTime + 0.3f);
        // One ruby is added to the default count once the coin wait has passed.
        Assert.Equal(GlobalManager.Instance.settings.defaultRubies + 1, GlobalManager.Instance.GetRubies());

        (level, enemy, distance) = TapWithSkill("ct");
        HostGame.Wait(CoinController.coinWaitTime + 0.3f);
        // The coins grow by a tenth of the enemy reward.
        Assert.Equal(GlobalManager.Instance.settings.defaultCoins + level.GetEnemyReward() / 10, level.GetCoins());

        // Pierce: one tap, one charge, on the two enemies under it (the one behind catches up with a stunned one).
        (level, enemy, distance) = TapWithSkill("st");
        // The stun is applied first so that the enemy stays put; loading only "pi" then selects
        // the pierce skill.
        HostGame.Call("UpgradesManager", "Load", "{\"pi\":0}");
        EnemyData behind = level.GetEnemies().Where(e => e != enemy).OrderBy(e => e.GetDistanceToObjective()).First();
        // Waits up to 60 frames for the enemy behind to come within 0.8 of the stunned one.
        for (int i = 0; i < 60 && Vector2.Distance(enemy.position, behind.position) > 0.8f; i++)
        {
            HostGame.Frames(1);
        }
        BigInteger[] hps = { enemy.hitpoints, behind.hitpoints };
        int charges = level.tapDamage.currentCapacity;
        // The tap lands midway between them, hurts both and uses up one charge.
        HostGame.Tap((enemy.position + behind.position) / 2);
        Assert.True(enemy.hitpoints < hps[0] && behind.hitpoints < hps[1]);
        Assert.Equal(charges - 1, level.tapDamage.currentCapacity);
    }

    // Level 1 on screen with only this skill at its first upgrade level, whose chance is set to 100 %; a tap on the front enemy.
    static (GameplaySimulator, EnemyData, float) TapWithSkill(string key)
    {
        GameplaySimulator level = Enter("Pin 1-1");
        UpgradesData data = HostGame.assets.upgradesData;
        // Chance 100 on the first level of all seven tap skills.
        data.tapInstakill[0].chance = data.tapStun[0].chance = data.tapColdFingers[0].chance = data.tapTeleportation[0].chance = 100;
        data.tapKnockback[0].chance = data.tapThiefTouchRubies[0].chance = data.tapThiefTouchCoins[0].chance = 100;
        // Only the given key is loaded, at level 0.
        HostGame.Call("UpgradesManager", "Load", "{\"" + key + "\":0}");
        EnemyData enemy = Front(level);
        float distance = enemy.GetDistanceToObjective();
        HostGame.Tap(enemy.position);
        return (level, enemy, distance);
    }

    [Fact]
    public void DroppedCoinsArePaidWhenTappedAfterTheirDelayOrOnLeavingTheLevel()
    {
        GameplaySimulator level = Enter("Pin 1-1");
        BigInteger coins = level.GetCoins();
        BigInteger reward = level.GetEnemyReward();
        Kill(level, Front(level));
        CoinController coin = Object.FindObjectOfType<CoinController>();
        // The kill alone pays nothing; tapping the coin pays the reward within 0.3 s.
        Assert.Equal(coins, level.GetCoins());
        HostGame.Tap(coin.transform.position);
        HostGame.Wait(0.3f);
        Assert.Equal(coins + reward, level.GetCoins());

        Kill(level, Front(level));
        // An untapped coin still hasn't paid just before coinWaitTime, and has paid by 0.3 s after
        // it.
        HostGame.Wait(CoinController.coinWaitTime - 0.1f);
        Assert.Equal(coins + reward, level.GetCoins());
        HostGame.Wait(0.4f);
        Assert.Equal(coins + 2 * reward, level.GetCoins());

        Kill(level, Front(level));
        HostGame.Click("mapButton");
        HostGame.Frames(2);
        // Leaving for the map pays the coin still on the ground.
        Assert.Equal(coins + 3 * reward, level.GetCoins());
    }

    [Fact]
    public void ABossTakesTapsForBossKillAndIsNeverInstakilled()
    {
        // Wave 3 of level 1 is its boss wave, and the save holds only that level.
        GameplaySimulator level = Enter("Pin 1-1", "{\"tS\":" + (int)TutorialStep.Complete + ",\"lvls\":[{\"id\":\"w1l1\",\"w\":3,\"s\":true,\"u\":true}]}");
        // Even with instakill at 100 the boss survives the tap.
        HostGame.assets.upgradesData.tapInstakill[0].chance = 100;
        HostGame.Call("UpgradesManager", "Load", "{\"ik\":0}");
        EnemyData boss = level.GetEnemies().Single(e => e.isBoss);
        HostGame.Tap(boss.position);
        // tapsForBossKill 25: 4 % of the max HP, plus 1.
        Assert.Equal(boss.maxHitpoints - (boss.maxHitpoints * 4 / 100 + 1), boss.hitpoints);
    }
}
