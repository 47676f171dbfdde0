/*
 * Plays the game's economy end to end through the host. Each test boots a save, either through
 * BootTests.BootOnMap or by hand. It then drives the game with HostGame.Click, Tap, Call, Wait and
 * Frames, reads the shown text back through HostGame.Screen, and checks coins, rubies, quests,
 * level bonuses, boosters, shop packs and ad rewards. Tests share PlayerPrefs and singletons such
 * as GlobalManager.Instance, UpgradesManager.Instance and BoosterManager.Instance, so each one
 * boots again before acting. Save builds the JSON save string, and EnterLevelOne moves from the
 * map into level 1.
 */
using System;
using System.Linq;
using DoozyUI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class EconomyTests
{
    // A save with the tutorial done, last played the given time ago, and level 1 (started) with extra fields.
    static string Save(TimeSpan away, string level = "", string rubies = "300", int wave = 1)
    {
        // The same timestamp string goes into both lastPlayTimestamp and iit. The level argument
        // is pasted in just before the level object's closing brace, so it must start with a
        // comma; rubies and the level's fields are written as quoted strings.
        string time = DateTime.Now.Subtract(away).ToString();
        return "{\"tS\":" + (int)TutorialStep.Complete + ",\"r\":\"" + rubies + "\",\"lastPlayTimestamp\":\"" + time
            + "\",\"lvls\":[{\"id\":\"w1l1\",\"w\":" + wave + ",\"c\":\"2000\",\"s\":true,\"u\":true,\"iit\":\"" + time + "\"" + level + "}]}";
    }

    /// <summary>
    /// After BootOnMap no level is active (activeSimulator is null), so tests that need one come
    /// here: the pin and then the play button, followed by a wait before activeSimulator is read.
    /// </summary>
    static GameplaySimulator EnterLevelOne()
    {
        HostGame.Click("Pin 1-1");
        HostGame.Click("playButton");
        HostGame.Wait(4);
        return GlobalManager.Instance.activeSimulator;
    }

    [Fact]
    public void OfflineIncomeOpensThePopupWithEachLevelsEarningsAndTheAdDoublesThem()
    {
        // Two hours away at 100 coins per 5 minutes: 25 collections (the timestamp was due a full interval before).
        GlobalManager global = BootTests.BootOnMap(Save(TimeSpan.FromHours(2)));
        // Following the comment above, 25 collections of 100 coins give 2500.
        Assert.Contains("income w1l1/income: +2500", HostGame.Screen());
        Assert.Contains("open: idleIncomePopup", HostGame.Screen());
        Assert.True(HostGame.Click("idleIncomePopup/doubleButton"));
        HostGame.Frames(2);
        // The double button pays the 2500 twice, so 2000 + 5000 = 7000 coins.
        Assert.Equal(2000 + 2 * 2500, (int)global.simulators[0].GetCoins());
        Assert.DoesNotContain("idleIncomePopup", HostGame.Screen());
    }

    [Fact]
    public void OfflineIncomePastTheTimeCapPaysTheReducedPercentageAndCollectsItselfAfterTheCountdown()
    {
        // 48 h: 577 collections; the first 86400 s (288) in full, the other 289 at 10 %.
        GlobalManager global = BootTests.BootOnMap(Save(TimeSpan.FromHours(48)));
        // 288 × 100 = 28800 in full plus 289 × 10 = 2890 at 10 %, which gives 31690, shown rounded
        // as 31.69K.
        Assert.Contains("income w1l1/income: +31.69K", HostGame.Screen());
        // No button is clicked; after the wait the popup's countdown collects by itself and
        // closes.
        HostGame.Wait(11);
        Assert.Equal(2000 + 28800 + 2890, (int)global.simulators[0].GetCoins());
        Assert.DoesNotContain("idleIncomePopup", HostGame.Screen());
    }

    [Fact]
    public void OfflineIncomeIsNotOfferedDuringTheTutorial()
    {
        // Sets the tutorial step back to 0, so the save no longer counts as past the tutorial.
        BootTests.BootOnMap(Save(TimeSpan.FromHours(2)).Replace("\"tS\":" + (int)TutorialStep.Complete, "\"tS\":0"));
        Assert.DoesNotContain("idleIncomePopup", HostGame.Screen());
        // Coins below 2000 + 2500 show that the two hours of offline income were not paid.
        Assert.True(GlobalManager.Instance.simulators[0].GetCoins() < 2000 + 2500);
    }

    [Fact]
    public void ResumeAfterAShortAbsenceAddsTheIncomeSilentlyAndAfterALongOneOpensThePopup()
    {
        GlobalManager global = BootTests.BootOnMap();
        GameplaySimulator level = global.simulators[0];
        Player.ApplicationPause(true);
        level.GetCurrentSaveData().idleIncomeCollectTimestamp = DateTime.Now.AddSeconds(-1).ToString();
        Player.ApplicationPause(false);
        HostGame.Frames(2);
        // One collection of 100 on top of 2000, added without a popup because the collect
        // timestamp was only a second overdue.
        Assert.Equal(2100, (int)level.GetCoins());
        Assert.DoesNotContain("idleIncomePopup", HostGame.Screen());

        Player.ApplicationPause(true);
        global.gameSaveData.lastPlayTimestamp = DateTime.Now.AddMinutes(-30);
        // Both timestamps are moved back 30 minutes this time. By the rule in the first test's
        // comment that is 6 intervals plus the one already due, so 7 × 100 = 700.
        level.GetCurrentSaveData().idleIncomeCollectTimestamp = DateTime.Now.AddMinutes(-30).ToString();
        Player.ApplicationPause(false);
        HostGame.Frames(2);
        Assert.Contains("income w1l1/income: +700", HostGame.Screen());
        Assert.True(HostGame.Click("idleIncomePopup/collectButton"));
        // 2100 + 700 = 2800, paid by the collect button without doubling.
        Assert.Equal(2800, (int)level.GetCoins());
    }

    [Fact]
    public void QuestsAdvanceWithTapsAndAFinishedOneIsCollectedForItsRewardAndReplaced()
    {
        BootTests.BootOnMap();
        GameplaySimulator level = EnterLevelOne();
        Quest easy = level.questManager.activeQuests[0];
        Assert.Equal(QuestId.SquashCreeps, easy.id);
        // The three open quests have different ids and come in difficulty order 0, 1, 2.
        Assert.Equal(3, level.questManager.activeQuests.Select(q => q.id).Distinct().Count());
        Assert.Equal(new[] { 0, 1, 2 }, level.questManager.activeQuests.Select(q => q.difficulty));

        // Taps on a fresh creep count for the tap quest; five taps squash it.
        EnemyData creep = level.GetEnemies()[0];
        // The loop stops early once the creep leaves the enemy list, so at most five taps land and
        // none hits a removed creep.
        for (int i = 0; i < 5 && level.GetEnemies().Contains(creep); i++)
        {
            HostGame.Tap(creep.position);
        }
        // The tap quest counts the creep once, not once per tap; the squash quest also counts it
        // once, as the next line checks.
        Assert.Equal(1, level.questManager.activeQuests.First(q => q.id == QuestId.TapUndamagedCreeps).currentValue);
        Assert.Equal(1, easy.currentValue);

        HostGame.Call("GlobalManager", "CompleteQuest");
        HostGame.Call("GlobalManager", "OpenQuests");
        HostGame.Frames(2);
        Assert.Contains("quest0/questProgressText: 5", HostGame.Screen());
        System.Numerics.BigInteger coins = level.GetCoins();
        Assert.True(HostGame.Click("quest0/collectButton"));
        // Collecting at difficulty 0 pays 100 × 5 = 500 coins; the ad test below doubles this same
        // amount.
        Assert.Equal(coins + 100 * 5, level.GetCoins());
        Quest replacement = level.questManager.activeQuests[0];
        Assert.NotSame(easy, replacement);
        // The replacement takes slot 0 with the same difficulty, and its id differs from the other
        // two open quests.
        Assert.Equal(0, replacement.difficulty);
        Assert.DoesNotContain(level.questManager.activeQuests.Skip(1), q => q.id == replacement.id);

        // A level unlocked while only one quest is open to it gets that one quest.
        GlobalManager.Instance.settings.quests.quests.ForEach(q => q.levelUnlock = q.id == QuestId.SquashCreeps ? 0 : 99);
        GlobalManager.Instance.AddCrowns(1);
        // The crown unlocks a second level, simulators[1], and since only one quest is open to it,
        // its list holds just that quest.
        Assert.Equal(new[] { QuestId.SquashCreeps }, GlobalManager.Instance.simulators[1].questManager.activeQuests.Select(q => q.id));
    }

    [Fact]
    public void QuestsCountCompletedWavesAndUpgradedTowers()
    {
        // One tower with uId 7, and three quests at difficulties 0, 1 and 2: CompleteWaves,
        // UpgradeDifferentTowers, and quest id 1.
        string quests = ",\"towers\":[{\"s\":0,\"id\":0,\"l\":\"1\",\"d\":\"1\",\"up\":\"100\",\"tv\":\"500\",\"r\":\"3\",\"uId\":7}],"
            + "\"quests\":[{\"id\":" + (int)QuestId.CompleteWaves + ",\"d\":0,\"er\":\"100\",\"uIds\":null},"
            + "{\"id\":" + (int)QuestId.UpgradeDifferentTowers + ",\"d\":1,\"er\":\"100\",\"uIds\":null},{\"id\":1,\"d\":2,\"er\":\"100\",\"uIds\":null}]";
        BootTests.BootOnMap(Save(TimeSpan.Zero, quests, wave: 2));
        GameplaySimulator level = EnterLevelOne();
        // Taps the saved tower's position so the upgrade calls below act on it.
        HostGame.Tap(new Vector2(-2, 1.5f));
        HostGame.Call("TowerUpgradeController", "UpgradeTower");
        HostGame.Call("TowerUpgradeController", "UpgradeTower");
        HostGame.Call("GlobalManager", "WinWave");
        // One won wave counts 1; two upgrades of the same tower count as one different tower;
        // quest id 1 is untouched.
        Assert.Equal(new[] { 1, 1, 0 }, level.questManager.activeQuests.Select(q => q.currentValue));
    }

    [Fact]
    public void BonusActivatesAtItsWaveAndInThePregamePopupASlotIsBoughtEarlyAndRerolledForRubies()
    {
        GlobalManager global = BootTests.BootOnMap(Save(TimeSpan.Zero, wave: 4));
        LevelBonusManager bonuses = global.simulators[0].bonusManager;
        // The save starts at wave 4, so completing it reaches wave 5, where the first bonus slot
        // becomes active.
        global.simulators[0].WaveCompleted();
        Assert.Single(bonuses.activeBonuses);

        // Slot 2 unlocks at wave 10; bought at wave 5 it costs min(200, 200 * 6 / 5).
        HostGame.Click("Pin 1-1");
        HostGame.Click("bonus1/buyNowButton");
        // 200 × 6 / 5 = 240, so the cap of 200 applies.
        Assert.Contains("unlockBonus/buyObject/buyText: 200", HostGame.Screen());
        HostGame.Click("unlockBonus/unlockButton");
        Assert.Equal(2, bonuses.activeBonuses.Count);
        // The default 300 rubies less 200 leaves 100.
        Assert.Equal(100, (int)global.GetRubies());

        // A re-roll costs 200: refused with 100 rubies, done once they are there.
        LevelBonusId first = bonuses.activeBonuses[0].bonusId;
        HostGame.Click("bonus0/rerollButton");
        HostGame.Click("unlockBonus/unlockButton");
        // With 100 rubies the 200 re-roll is refused and slot 0 keeps its bonus.
        Assert.Equal(first, bonuses.activeBonuses[0].bonusId);
        global.AddRubies(100);
        // The unlock popup is still open, so the same button now re-rolls once the rubies are
        // added.
        HostGame.Click("unlockBonus/unlockButton");
        Assert.NotEqual(first, bonuses.activeBonuses[0].bonusId);
        // The new bonus differs from the other slot's, so the two remain distinct.
        Assert.Equal(2, bonuses.activeBonuses.Select(b => b.bonusId).Distinct().Count());
        Assert.Equal(0, (int)global.GetRubies());
        Assert.True(HostGame.Click("unlockBonus/closeButton"));
        // Closing the unlock popup returns to the pregame popup, not the map.
        Assert.Contains("open: pregamePopup", HostGame.Screen());
    }

    [Fact]
    public void ActiveBonusesRaiseIdleIncomeTapChargesAndTheWaveReward()
    {
        // Three bonuses already active in the save, given by id only.
        string bonuses = ",\"bonuses\":[{\"id\":" + (int)LevelBonusId.IdleIncome + "},{\"id\":" + (int)LevelBonusId.Tapacitor + "},{\"id\":" + (int)LevelBonusId.WaveReward + "}]";
        BootTests.BootOnMap(Save(TimeSpan.Zero, bonuses));
        HostGame.Click("Pin 1-1");
        // Shown at 150 per 5 minutes, against the 100 per 5 minutes the offline tests use without
        // the bonus.
        Assert.Contains("pregamePopup/idleIncome: 150/5min", HostGame.Screen());
        EnterLevelOne();
        Assert.Contains("TapDamage/number: 12", HostGame.Screen());
        HostGame.Call("GlobalManager", "WinWave");
        // 1500 against the plain 1000 wave reward that the ad test below triples.
        Assert.Contains("waveCompletedPopup/rewardValue: 1500", HostGame.Screen());
    }

    [Fact]
    public void SkillRowsShowLevelAndPriceBuyForRubiesRefuseWithoutAndAreSaved()
    {
        GlobalManager global = BootTests.BootOnMap();
        HostGame.Call("GlobalManager", "OpenUpgrades");
        HostGame.Frames(2);
        // Prices start at 10 for both instakill and pierce, so two buys take the default 300
        // rubies to 280.
        Assert.Contains("InstakillUpgrade/buy/price/cost: 10", HostGame.Screen());
        Assert.True(HostGame.Click("InstakillUpgrade/buy"));
        Assert.True(HostGame.Click("PierceUpgradeController/buy"));
        Assert.Contains("InstakillUpgrade/current: 2%", HostGame.Screen());
        Assert.Contains("InstakillUpgrade/buy/price/cost: 40", HostGame.Screen());
        Assert.Contains("PierceUpgradeController/current: 2", HostGame.Screen());
        Assert.Contains("PierceUpgradeController/buy/price/cost: 40", HostGame.Screen());
        Assert.Equal(280, (int)global.GetRubies());

        // Tower damage costs 1000 rubies: refused.
        Assert.Contains("TowerDamageUpgradeController/buy/price/cost: 1000", HostGame.Screen());
        HostGame.Click("TowerDamageUpgradeController/buy");
        // -1 means the skill was never bought, and the rubies stay at 280.
        Assert.Equal(-1, UpgradesManager.Instance.towerDamageLevel);
        Assert.Equal(280, (int)global.GetRubies());

        // Saving and booting again from the stored string checks persistence: one instakill buy
        // gives level 0, and the bought pierce gives 2 pierces.
        global.Save();
        BootTests.BootOnMap(PlayerPrefs.GetString("gameSave"));
        Assert.Equal(0, UpgradesManager.Instance.instakillLevel);
        Assert.Equal(2, UpgradesManager.Instance.GetNumPierces());
        Assert.Contains("rubies: 280", HostGame.Screen());
    }

    [Fact]
    public void BoosterBoughtWithRubiesStaysActiveAcrossARestartAndRaisesTheWaveReward()
    {
        GlobalManager global = BootTests.BootOnMap();
        HostGame.Call("GlobalManager", "OpenUpgrades");
        HostGame.Click("booster MoreReward/buyButton");
        // 300 − 50 = 250 rubies.
        Assert.Equal(250, (int)global.GetRubies());
        Assert.True(BoosterManager.Instance.IsBoosterActive(BoosterId.MoreReward));
        HostGame.Frames(1);
        // After one frame a five-minute booster shows 4m59s left.
        Assert.Contains("booster MoreReward/timer: 4m59s", HostGame.Screen());

        // The restart boots without PlayerPrefs.DeleteAll, so the saved game and booster state
        // carry over.
        Player.ApplicationQuit();
        HostGame.Boot();
        HostGame.Wait(3);
        Assert.True(BoosterManager.Instance.IsBoosterActive(BoosterId.MoreReward));
        EnterLevelOne();
        HostGame.Call("GlobalManager", "WinWave");
        // The booster gives the same 1500 wave reward as the WaveReward bonus.
        Assert.Contains("waveCompletedPopup/rewardValue: 1500", HostGame.Screen());
    }

    [Fact]
    public void BoosterIsRefusedWithoutRubiesAndEndsWhenItsTimeRunsOut()
    {
        // Booted by hand so the booster key can be placed in PlayerPrefs before the game reads it;
        // the PlayFab server is not reset here.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("boosterTowerFireRate", DateTime.Now.AddSeconds(10).ToString());
        PlayerPrefs.SetString("gameSave", Save(TimeSpan.Zero, rubies: "40"));
        HostGame.Boot();
        HostGame.Wait(3);
        Assert.True(BoosterManager.Instance.IsBoosterActive(BoosterId.TowerFireRate));
        HostGame.Call("GlobalManager", "OpenUpgrades");
        HostGame.Click("booster MoreReward/buyButton");
        // 40 rubies are below the booster's price of 50, so nothing is bought or spent.
        Assert.False(BoosterManager.Instance.IsBoosterActive(BoosterId.MoreReward));
        Assert.Equal(40, (int)GlobalManager.Instance.GetRubies());
        HostGame.Wait(10);
        Assert.False(BoosterManager.Instance.IsBoosterActive(BoosterId.TowerFireRate));
        // Once its time runs out the booster is off and its PlayerPrefs key has been removed.
        Assert.False(PlayerPrefs.HasKey("boosterTowerFireRate"));
    }

    [Fact]
    public void ShopSellsCoinPacksForRubiesAndLocksThoseItCannotPay()
    {
        GlobalManager global = BootTests.BootOnMap(Save(TimeSpan.Zero, rubies: "50"));
        GameplaySimulator level = EnterLevelOne();
        HostGame.Call("GlobalManager", "OpenShop");
        string screen = HostGame.Screen();
        Assert.Contains("CoinPack(Clone)/quantity: 1000", screen);
        Assert.Contains("CoinPack(Clone)/quantity: 20K", screen);
        System.Numerics.BigInteger coins = level.GetCoins();
        // Looks up the coin packs priced 10, 40 and 120 rubies and takes the UIButton of each.
        UIButton[] packs = new[] { 10, 40, 120 }.Select(price => UnityEngine.Object.FindObjectsOfType<CoinPackController>()
            .First(p => p.pack.price == price).GetComponent<UIButton>()).ToArray();
        // With 50 rubies the 120 pack is refused; the 40 pack gives 5000 coins and leaves 10
        // rubies, which then refuses a second 40 pack but pays for the 10 pack, leaving 0.
        Assert.False(packs[2].Click());
        Assert.True(packs[1].Click());
        Assert.Equal(coins + 5000, level.GetCoins());
        Assert.Equal(10, (int)global.GetRubies());
        Assert.False(packs[1].Click());
        Assert.True(packs[0].Click());
        Assert.Equal(0, (int)global.GetRubies());
    }

    [Fact]
    public void RubyPackPurchaseFailsUnpaidOnTheStoreAndAddsTheRubiesOnlyWhenTheTestLetsItPay()
    {
        GlobalManager global = BootTests.BootOnMap();
        HostGame.Call("GlobalManager", "OpenShop");
        Assert.Contains("IapPack(Clone)/price: $0.99", HostGame.Screen());
        IAPController pack = UnityEngine.Object.FindObjectsOfType<IAPController>().First(p => p.pack.quantity == 100);
        int failures = 0;
        // Counts the store's failure callbacks; the first click must fail once and leave the
        // default 300 rubies untouched.
        pack.onPurchaseFailed.AddListener((p, reason) => failures++);
        Assert.True(pack.GetComponent<UIButton>().Click());
        Assert.Equal(1, failures);
        Assert.Equal(300, (int)global.GetRubies());

        // With the flag set the next purchase goes through: the 100-ruby pack takes 300 to 400 and
        // adds no failure.
        TestStore.nextPurchasePays = true;
        pack.GetComponent<UIButton>().Click();
        Assert.Equal(400, (int)global.GetRubies());
        Assert.Equal(1, failures);

        // Built again, the shop holds one button a pack.
        ShopController shop = UnityEngine.Object.FindObjectOfType<ShopController>();
        shop.GetDataAndBuild();
        HostGame.Frames(2);
        // After the rebuild each content holder has exactly one child per current pack, so old
        // buttons are not left beside the new ones.
        Assert.Equal(shop.currentRubiesPacks.Count, shop.rubiesContent.transform.childCount);
        Assert.Equal(shop.currentCoinsPacks.Count, shop.coinsContent.transform.childCount);
    }

    [Fact]
    public void AdOffersPayTheirRewardsWaveTripleQuestDoubleAndABooster()
    {
        BootTests.BootOnMap();
        GameplaySimulator level = EnterLevelOne();
        System.Numerics.BigInteger coins = level.GetCoins();
        HostGame.Call("GlobalManager", "WinWave");
        Assert.True(HostGame.Click("waveCompletedPopup/doubleButton"));
        HostGame.Frames(2);
        // The wave double button pays the 1000 reward three times in all.
        Assert.Equal(coins + 3 * 1000, level.GetCoins());

        HostGame.Call("GlobalManager", "CompleteQuest");
        HostGame.Call("GlobalManager", "OpenQuests");
        HostGame.Frames(1);
        coins = level.GetCoins();
        Assert.True(HostGame.Click("quest0/doubleButton"));
        // The quest's 500 coins are paid twice.
        Assert.Equal(coins + 2 * 100 * 5, level.GetCoins());

        HostGame.Call("GlobalManager", "OpenUpgrades");
        HostGame.Frames(1);
        Assert.True(HostGame.Click("booster TapacitorRecharge/watchAdButton"));
        Assert.True(BoosterManager.Instance.IsBoosterActive(BoosterId.TapacitorRecharge));
    }

    [Fact]
    public void WithNoAdReadyTheOffersAreHiddenOrDoNothing()
    {
        GlobalManager global = BootTests.BootOnMap(Save(TimeSpan.FromHours(1)));
        // The ad network has no ad to show.
        typeof(Advertisement).GetProperty("isInitialized").SetValue(null, false);
        HostGame.Frames(1);
        // One hour away opens the offline popup, but without its double button.
        Assert.DoesNotContain("idleIncomePopup/doubleButton", HostGame.Screen());
        // Calling Double directly does nothing while no ad is ready; the popup stays open until
        // collected.
        global.gameplayUI.idleIncomePopup.GetComponent<IdleIncomeMenu>().Double();
        Assert.Contains("open: idleIncomePopup", HostGame.Screen());
        HostGame.Click("idleIncomePopup/collectButton");

        HostGame.Call("GlobalManager", "OpenUpgrades");
        HostGame.Frames(1);
        // The watch-ad button does not respond, and no booster starts.
        Assert.False(HostGame.Click("booster MoreCrowns/watchAdButton"));
        Assert.False(BoosterManager.Instance.IsBoosterActive(BoosterId.MoreCrowns));
        HostGame.Call("GlobalManager", "CloseUpgrades");

        EnterLevelOne();
        HostGame.Call("GlobalManager", "CompleteQuest");
        HostGame.Call("GlobalManager", "OpenQuests");
        HostGame.Call("GlobalManager", "WinWave");
        HostGame.Frames(1);
        // Neither the quest nor the wave popup shows any double button.
        Assert.DoesNotContain("doubleButton", HostGame.Screen());
    }
}
