/*
 * Drives level 1 through simulated input (taps, clicks, drags, waits, frame steps), then checks
 * tower objects, coins and on-screen text. Each test starts from EnterLevel. Build places a tower
 * by tapping a slot, choosing a menu button by its clone index and buying. TowerOn finds the tower
 * on a slot, or null when the slot is empty. The TowerData references these helpers return are
 * kept and checked again after later actions, so the asserts expect the same objects to change in
 * place.
 */
using System.Linq;
using System.Numerics;
using UnityEngine;
using Xunit;

// Level 1's slots: 0 at (-2, 1.5), 1 at (2, 2), 2 at (1, 6); the towers menu lists Micro (500), Tank (1000), BB Gun,
// Laser (2500), Tiny Tracker.
public class TowerTests
{
    /// <summary>
    /// TowerOn compares these positions with ==, so they must equal the level's slot transform
    /// positions exactly.
    /// </summary>
    static readonly Vector2 slot0 = new Vector2(-2, 1.5f), slot1 = new Vector2(2, 2), slot2 = new Vector2(1, 6);

    // Tutorial done, level 1 entered from its map pin: wave 1 playing, 2000 coins.
    static GameplaySimulator EnterLevel()
    {
        // Boots past the tutorial to the map, opens the level's pin, presses play and waits three
        // seconds so that wave 1 is running.
        BootTests.BootOnMap();
        HostGame.Click("Pin 1-1");
        HostGame.Wait(1);
        HostGame.Click("playButton");
        HostGame.Wait(3);
        return GlobalManager.Instance.activeSimulator;
    }

    static TowerData Build(GameplaySimulator level, Vector2 slot, int button)
    {
        // Each step depends on the one before it: the tap opens the towers menu for the slot, the
        // button selects a tower, and BuyButton pays for it.
        HostGame.Tap(slot);
        HostGame.Click("TowerButton(Clone) #" + button);
        HostGame.Click("BuyButton");
        // The tower is looked up only after two frames, the same wait the first test uses before
        // it reads a newly built tower.
        HostGame.Frames(2);
        return TowerOn(level, slot);
    }

    static TowerData TowerOn(GameplaySimulator level, Vector2 slot)
    {
        // First throws if no slot is exactly at the given position. The lookup returns null for an
        // empty slot, which the tests assert after a refused buy or a sale.
        return level.GetTowerForSlot(level.GetTowerSlots().First(s => (Vector2)s.transform.position == slot));
    }

    [Fact]
    public void TapOnAnEmptySlotBuildsTheChosenTowerAndRefusesOneTheCoinsDoNotCover()
    {
        GameplaySimulator level = EnterLevel();
        HostGame.Tap(slot1);
        Assert.Contains("open: towersMenu", HostGame.Screen());
        // Button #4 is the Laser at 2500, more than the 2000 coins held, so the buy must leave the
        // slot empty and the coins unchanged.
        HostGame.Click("TowerButton(Clone) #4");
        HostGame.Click("BuyButton");
        Assert.Null(TowerOn(level, slot1));
        Assert.Equal(new BigInteger(2000), level.GetCoins());
        // Button #2 is the Tank at 1000, leaving 2000 - 1000 = 1000 coins.
        HostGame.Click("TowerButton(Clone) #2");
        HostGame.Click("BuyButton");
        HostGame.Frames(2);
        Assert.Equal(TowerId.TankTurret, TowerOn(level, slot1).id);
        Assert.Equal(new BigInteger(1000), level.GetCoins());
        Assert.DoesNotContain("towersMenu", HostGame.Screen());
    }

    [Fact]
    public void TowerInfoShowsTheChosenTowersNameDescriptionAndFigures()
    {
        EnterLevel();
        HostGame.Tap(slot0);
        HostGame.Click("TowerButton(Clone) #4");
        HostGame.Click("InfoButton");
        string screen = HostGame.Screen();
        foreach (string line in new[] { "towerName: Laser Tower", "towerDescription: A magic beam that hits at once.", "damage: 3",
            "range: 3500", "price: 2500", "fireRate: 1", "targeting: Ground & air", "type: Magical" })
        {
            Assert.Contains("towerProperties/" + line, screen);
        }
    }

    [Fact]
    public void UpgradeRaisesTheTowerAndMultiBuyPaysForAllItsLevelsOnlyWhenCovered()
    {
        GameplaySimulator level = EnterLevel();
        TowerData micro = Build(level, slot1, 1);
        HostGame.Tap(slot1);
        HostGame.Click("upgradeButton");
        Assert.Equal(new BigInteger(2), micro.level);
        Assert.Equal(new BigInteger(2), micro.damage);
        Assert.Equal(3.05f, micro.range, 3);
        Assert.Equal(new BigInteger(575), micro.upgradePrice);
        // After the 500 Micro the player has 1500 coins. The upgrade to level 2 leaves 925, so
        // that upgrade cost 575.
        Assert.Equal(new BigInteger(925), level.GetCoins());
        Assert.Contains("upgradeCostText: 661", HostGame.Screen());

        HostGame.Click("multiBuy");
        // The multi-buy toggle is stored in PlayerPrefs, with 1 meaning ten levels at a time.
        Assert.Equal(1, PlayerPrefs.GetInt("multiBuy"));
        Assert.Contains("multiBuyText: x10", HostGame.Screen());
        // With 925 coins the ten-level purchase is refused as a whole, so the level stays at 2.
        HostGame.Click("upgradeButton");
        Assert.Equal(new BigInteger(2), micro.level);
        Assert.Equal(new BigInteger(925), level.GetCoins());

        HostGame.Call("GlobalManager", "AddCoins");
        HostGame.Click("upgradeButton");
        Assert.Equal(new BigInteger(12), micro.level);
        Assert.Equal(new BigInteger(12), micro.damage);
        // The 1000925 base means AddCoins added one million to the 925. The ten-level cost starts
        // at the 575 price and grows by a factor of 1.15 per level.
        Assert.Equal(new BigInteger(1000925) - ProgressionHelper.GetUpgradeCost(575, 1.15f, 10), level.GetCoins());
        Assert.Equal(ProgressionHelper.GetNextUpgradeCost(575, 1.15f, 10), micro.upgradePrice);
    }

    // Ten levels at once cost what ten single upgrades cost, and leave the tower the same.
    [Fact]
    public void MultiBuyOfTenLevelsCostsTheSameAsTenSingleUpgrades()
    {
        GameplaySimulator level = EnterLevel();
        HostGame.Call("GlobalManager", "AddCoins");
        TowerData single = Build(level, slot0, 1);
        TowerData multi = Build(level, slot1, 1);
        // Tapping a built tower opens its upgrade panel, so upgradeButton acts on the tower in
        // slot 0.
        HostGame.Tap(slot0);
        BigInteger coins = level.GetCoins();
        for (int i = 0; i < 10; i++)
        {
            HostGame.Click("upgradeButton");
        }
        BigInteger singleCost = coins - level.GetCoins();
        HostGame.Tap(slot1);
        // Multi-buy is turned on only for the second tower, so one click buys ten levels, compared
        // against the ten single clicks above.
        HostGame.Click("multiBuy");
        coins = level.GetCoins();
        HostGame.Click("upgradeButton");
        Assert.Equal(singleCost, coins - level.GetCoins());
        Assert.Equal(single.upgradePrice, multi.upgradePrice);
        Assert.Equal(single.damage, multi.damage);
        Assert.Equal(single.totalValue, multi.totalValue);
    }

    [Fact]
    public void TargetingCyclesTheModesAndAnAirOnlyTowerLeavesGroundCreepsAlone()
    {
        GameplaySimulator level = EnterLevel();
        TowerData micro = Build(level, slot1, 1);
        HostGame.Tap(slot1);
        // One click moves the mode from the starting one to Lowest HP.
        HostGame.Click("targetingModeButton");
        Assert.Contains("targetingModeText: Lowest HP", HostGame.Screen());
        HostGame.Click("selectedTargetingButton");
        // Two clicks on the class button reach Air only.
        HostGame.Click("selectedTargetingButton");
        Assert.Equal(EnemyMovementClass.Air, micro.selectedTargeting);
        HostGame.Wait(5);
        // With air-only targeting, five seconds of wave 1 must leave every enemy at full
        // hitpoints.
        Assert.All(level.GetEnemies(), e => Assert.Equal(e.maxHitpoints, e.hitpoints));
        HostGame.Tap(slot1);
        HostGame.Click("selectedTargetingButton");
        // A third click sets both flags, and within two seconds at least one enemy must have taken
        // damage.
        Assert.Equal(EnemyMovementClass.Ground | EnemyMovementClass.Air, micro.selectedTargeting);
        HostGame.Wait(2);
        Assert.Contains(level.GetEnemies(), e => e.hitpoints < e.maxHitpoints);
    }

    // A tower limited to some modes cycles only those; a ground-only tower can't change what it targets.
    [Fact]
    public void LimitedTowersCycleOnlyTheirModesAndTargets()
    {
        GameplaySimulator level = EnterLevel();
        TowerData tank = Build(level, slot0, 2);
        HostGame.Call("GlobalManager", "AddCoins");
        // Coins are added before the Tiny Tracker is bought. Button #5 selects it.
        TowerData tiny = Build(level, slot1, 5);
        HostGame.Tap(slot1);
        TargetingMode first = tiny.targetingMode;
        HostGame.Click("targetingModeButton");
        Assert.Contains(tiny.targetingMode, new[] { TargetingMode.FirstCreep, TargetingMode.LastCreep });
        Assert.NotEqual(first, tiny.targetingMode);
        // The tower has only two modes, so a second click brings it back to the mode it started
        // with.
        HostGame.Click("targetingModeButton");
        Assert.Equal(first, tiny.targetingMode);
        HostGame.Tap(slot0);
        HostGame.Click("selectedTargetingButton");
        // For the Tank, the click leaves the movement class at Ground.
        Assert.Equal(EnemyMovementClass.Ground, tank.selectedTargeting);
    }

    [Fact]
    public void SellingPaysHalfTheTowersValueOrAllOfItWithTheSoldTowersBonus()
    {
        GameplaySimulator level = EnterLevel();
        Build(level, slot1, 1);
        Build(level, slot0, 1);
        HostGame.Tap(slot1);
        HostGame.Click("upgradeButton");
        HostGame.Click("sellButton");
        // The upgraded Micro is worth 500 + 575 = 1075, and half of that, rounded down, is 537.
        Assert.Contains("sellValueText: 537", HostGame.Screen());
        HostGame.Click("confirmButton");
        HostGame.Frames(2);
        Assert.Null(TowerOn(level, slot1));
        // Two Micros and one upgrade left 2000 - 500 - 500 - 575 = 425 coins, and the sale adds
        // 537.
        Assert.Equal(new BigInteger(425 + 537), level.GetCoins());
        Assert.DoesNotContain("towerUpgrade", HostGame.Screen());

        // The bonus is added straight to the active list, so the unupgraded Micro in slot 0 (worth
        // 500) now sells for its full value.
        level.bonusManager.activeBonuses.Add(new LevelBonus { bonusId = LevelBonusId.SoldTowers });
        HostGame.Tap(slot0);
        HostGame.Click("sellButton");
        Assert.Contains("sellValueText: 500", HostGame.Screen());
    }

    [Fact]
    public void TheLevelStopsWhileTheSellConfirmationIsOpenAndGoesOnAfterCancel()
    {
        GameplaySimulator level = EnterLevel();
        Build(level, slot1, 1);
        HostGame.Tap(slot1);
        HostGame.Click("sellButton");
        HostGame.Frames(2);
        EnemyData enemy = level.GetEnemies().First();
        Vector2 at = enemy.position;
        HostGame.Wait(1);
        // While the confirmation is open, a one-second wait must not move the enemy.
        Assert.Equal(at, enemy.position);
        HostGame.Click("cancelButton");
        HostGame.Frames(3);
        // After cancel and three frames the enemy has moved, and the upgrade panel is back.
        Assert.NotEqual(at, enemy.position);
        Assert.Contains("towerUpgrade", HostGame.Screen());
    }

    [Fact]
    public void DraggingATowerMovesItToAFreeSlotOrSwapsItWithTheTowerThere()
    {
        GameplaySimulator level = EnterLevel();
        TowerData micro = Build(level, slot1, 1);
        TowerData tank = Build(level, slot0, 2);
        HostGame.Drag(slot1, slot2);
        Assert.Null(TowerOn(level, slot1));
        // Dragging onto an empty slot moves the same TowerData object and updates its position.
        Assert.Same(micro, TowerOn(level, slot2));
        Assert.Equal(slot2, micro.position);
        HostGame.Drag(slot0, slot2);
        Assert.Same(tank, TowerOn(level, slot2));
        // Dragging the Tank onto the occupied slot 2 swaps the two towers, so the Micro ends up in
        // slot 0 with its position updated.
        Assert.Same(micro, TowerOn(level, slot0));
        Assert.Equal(slot0, micro.position);
        HostGame.Tap(slot0);
        Assert.Contains("towerNameText: Micro Turret", HostGame.Screen());
    }
}
