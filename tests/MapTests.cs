/*
 * Drives the running game through HostGame, which clicks objects by path, waits frames or seconds,
 * taps world points, presses keys and calls methods by type and method name, and then checks the
 * rendered screen text, GlobalManager state, PlayerPrefs and singletons. Each test starts from
 * BootTests.BootOnMap or BootTests.FreshBoot. The helpers enter level 1-1, win waves through the
 * debug handler, tap enemies and restart the game. A restart quits before it boots, so the save,
 * PlayerPrefs and the PlayFab server's data carry over from one boot to the next.
 */
using System.Linq;
using System.Numerics;
using DoozyUI;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The world map with its two pins (1-1 open, 1-2 needing a crown), the popups on it, the tutorial, saving and quitting.
public class MapTests
{
    /// <summary>
    /// Evaluated on every access rather than cached, so code after a reboot reads whatever
    /// GlobalManager.Instance is at that moment.
    /// </summary>
    static GlobalManager Global => GlobalManager.Instance;

    /// <summary>
    /// Two frames let the pregame popup open before Play is pressed, and three seconds cover the
    /// level load; the returned simulator is level 1-1's, as the first test checks through its id
    /// w1l1.
    /// </summary>
    static GameplaySimulator EnterLevelOne()
    {
        HostGame.Click("Pin 1-1");
        HostGame.Frames(2);
        HostGame.Click("playButton");
        HostGame.Wait(3);
        return Global.activeSimulator;
    }

    // The debug menu's WinWave, the wave-complete popup closed between waves; the data's third wave is the boss wave.
    static void WinWaves(int n)
    {
        for (int i = 0; i < n; i++)
        {
            HostGame.Call("GlobalManager", "WinWave");
            // The popup is closed after every wave except the last, so the caller sees what the
            // final wave leaves on screen, such as the level-unlock toast after the boss wave.
            if (i < n - 1)
            {
                HostGame.Call("WaveCompleteController", "Hide");
                HostGame.Frames(3);
            }
        }
    }

    // The player taps the enemy nearest the goal whenever a tap charge is there.
    static void TapFrontEnemy(GameplaySimulator level, bool onlyWithCharges = true)
    {
        // Only enemies right of x = -7 count; among them the one with the least distance to the
        // objective is chosen, or null when there are none.
        EnemyData enemy = level.GetEnemies().Where(e => e.position.x > -7).OrderBy(e => e.GetDistanceToObjective()).FirstOrDefault();
        if (enemy == null)
        {
            // With nothing to tap, ten frames pass so that callers looping on this still move the
            // game forward.
            HostGame.Frames(10);
        }
        else if (!onlyWithCharges || level.tapDamage.currentCapacity > 0)
        {
            HostGame.Tap(enemy.position);
        }
    }

    static void Restart()
    {
        // Quitting first writes the save; the new boot then loads it, and three seconds give the
        // load time to finish.
        Player.ApplicationQuit();
        HostGame.Boot();
        HostGame.Wait(3);
    }

    [Fact]
    public void PinsShowTheLevelsAndTheOpenOneLeadsThroughThePregamePopupIntoTheLevel()
    {
        BootTests.BootOnMap();
        string map = HostGame.Screen();
        Assert.Contains("Pin 1-1/enabledObj/levelName: 1-1", map);
        Assert.Contains("Pin 1-1/enabledObj/waveNumberText: 1", map);
        Assert.Contains("Pin 1-1/enabledObj/incomeText: 2000", map);
        // Level 1-2 shows only its locked state, asking for one crown.
        Assert.Contains("Pin 1-2/disabledObj/disabledCrowns: Get 1", map);
        Assert.DoesNotContain("Pin 1-1/disabledObj", map);

        // A locked pin opens the crowns tooltip and never the pregame popup.
        HostGame.Click("Pin 1-2");
        Assert.Contains("open: crownsTooltip", HostGame.Screen());
        Assert.DoesNotContain("pregamePopup", HostGame.Screen());

        HostGame.Click("Pin 1-1");
        HostGame.Frames(2);
        string popup = HostGame.Screen();
        Assert.Contains("pregamePopup/title: 1-1", popup);
        Assert.Contains("pregamePopup/budget: 2000", popup);
        Assert.Contains("pregamePopup/creepReward: 100", popup);
        Assert.Contains("pregamePopup/idleIncome: 100/5min", popup);
        Assert.Contains("pregamePopup/bonus0/unlockText: Unlock at wave 5", popup);
        HostGame.Click("playButton");
        HostGame.Wait(3);
        Assert.Equal("w1l1", Global.activeSimulator.levelData.levelId);
        Assert.True(SceneManager.GetSceneByName("level1").isLoaded);
        Assert.Contains("waveNumber: Wave 1", HostGame.Screen());
    }

    [Fact]
    public void ABossWavesCrownUnlocksLevelTwoWithTheToastAndItsPregamePopupBackOnTheMap()
    {
        BootTests.BootOnMap();
        EnterLevelOne();
        // The third wave is the boss wave, so winning it earns the first crown and creates a
        // second simulator, for w1l2.
        WinWaves(3);
        Assert.Equal(1, Global.gameSaveData.crowns);
        Assert.Equal(2, Global.simulators.Count);
        Assert.Equal("w1l2", Global.simulators[1].levelData.levelId);
        Assert.Contains("levelUnlock", HostGame.Screen());

        // The toast's Play button leaves the level for the map and opens 1-2's pregame popup
        // there.
        HostGame.Click("levelUnlockPlayButton");
        HostGame.Wait(3);
        Assert.Null(Global.activeSimulator);
        string map = HostGame.Screen();
        Assert.Contains("pregamePopup/title: 1-2", map);
        Assert.Contains("Pin 1-2/enabledObj/levelName: 1-2", map);
        Assert.Contains("UI/bossKills: 1", map);
    }

    [Fact]
    public void LeaderboardsListTheSubmittedCrownsAndLevelScoresWithTheRank()
    {
        BootTests.BootOnMap();
        // Two crowns and a level score of 7 are submitted, so the crowns board should list 2 and
        // the 1-1 board should list 7, each at rank 1.
        Global.AddCrowns(2);
        Singleton<PlayfabManager>.Instance.SubmitLevelScore("w1l1", 7);
        HostGame.Frames(2);
        Global.OpenProfile();
        HostGame.Frames(4);
        Assert.Contains("profile/content/leaderboardEntry(Clone)/score: 2", HostGame.Screen());
        Assert.Contains("profile/content/leaderboardEntry(Clone)/position: 1", HostGame.Screen());
        // The player's row is the first, so the list is scrolled to the top.
        Assert.Equal(1f, Object.FindObjectOfType<CrownsLeaderboardController>().content.GetComponentInParent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition);

        HostGame.Click("Pin 1-1");
        HostGame.Frames(3);
        Assert.Contains("pregamePopup/rank: #1", HostGame.Screen());
        // The pregame popup's leaderboard is opened through its handler rather than by a click.
        HostGame.Call("PregamePopupController", "OpenLeaderboard");
        HostGame.Frames(3);
        Assert.Contains("levelLeaderboard/content/leaderboardEntry(Clone)/score: 7", HostGame.Screen());
        Assert.Contains("levelLeaderboard/title: 1-1", HostGame.Screen());
    }

    [Fact]
    public void WithNoScoreYetTheLeaderboardsSubmitOneAndListItWhenOpenedAgain()
    {
        BootTests.BootOnMap();
        HostGame.Click("Pin 1-1");
        HostGame.Frames(3);
        // The first opening with no score shows no rank; closing the popup and opening it again
        // shows rank #1.
        Assert.DoesNotContain("pregamePopup/rank", HostGame.Screen());
        Global.HidePregamePopup();
        HostGame.Frames(2);
        HostGame.Click("Pin 1-1");
        HostGame.Frames(3);
        Assert.Contains("pregamePopup/rank: #1", HostGame.Screen());
    }

    [Fact]
    public void ANewNameIsKeptInPlayerPrefsAndOnTheServer()
    {
        BootTests.BootOnMap();
        Global.OpenProfile();
        HostGame.Frames(2);
        // The name is typed into the input field and then applied through ChangeName, the same way
        // the profile's button would do it.
        HostGame.Type("inputNewName", "Snailhunter");
        HostGame.Call("ChangePlayerNameController", "ChangeName");
        HostGame.Frames(2);
        Assert.Equal("Snailhunter", PlayerPrefs.GetString("playerName"));
        Global.CloseProfile();
        // A crown is added after the rename, so the board's entry for this player carries the new
        // name.
        Global.AddCrowns(1);
        HostGame.Frames(2);
        Global.OpenProfile();
        HostGame.Frames(4);
        Assert.Contains("profile/currentName: Snailhunter", HostGame.Screen());
        Assert.Contains("leaderboardEntry(Clone)/playername: Snailhunter", HostGame.Screen());

        // The server keeps the account: the next start signs into it and the name stays.
        Restart();
        Assert.Equal("Snailhunter", PlayerPrefs.GetString("playerName"));
        Global.OpenProfile();
        HostGame.Frames(4);
        Assert.Contains("leaderboardEntry(Clone)/playername: Snailhunter", HostGame.Screen());
    }

    [Fact]
    public void NamesLongerThan20AreCutAndShorterThan4GetAUserPrefix()
    {
        BootTests.BootOnMap();
        PlayfabManager playfab = Singleton<PlayfabManager>.Instance;
        // 25 letters are cut to the first 20, "abcdefghijklmnopqrst".
        playfab.UpdateName("abcdefghijklmnopqrstuvwxy");
        HostGame.Frames(2);
        Assert.Equal("abcdefghijklmnopqrst", playfab.playerName);
        // "ab" has fewer than four letters, so "user" is put in front of it, giving "userab".
        playfab.UpdateName("ab");
        HostGame.Frames(2);
        Assert.Equal("userab", PlayerPrefs.GetString("playerName"));
    }

    [Fact]
    public void RegisteringLinksTheAccountWhichSettingsShowsAndTheEmailLoginReaches()
    {
        BootTests.BootOnMap();
        PlayfabManager playfab = Singleton<PlayfabManager>.Instance;
        Global.OpenSettings();
        HostGame.Frames(2);
        // Settings shows the current PlayFab id, and before linking the link text reads Link
        // Device.
        Assert.Contains("settingsMenu/playfabID: " + playfab.playfabId, HostGame.Screen());
        Assert.Contains("settingsMenu/linkText: Link Device", HostGame.Screen());

        // Registering and linking the current device bind this account; the text changes to
        // Linked! only once settings is opened again.
        playfab.RegisterPlayfabAccount("hunter", "hunter@example.com", "secret123");
        playfab.LinkCurrent();
        HostGame.Frames(2);
        HostGame.Key(KeyCode.Q);
        HostGame.Frames(2);
        Assert.True(playfab.loggedIn);
        Global.CloseSettings();
        HostGame.Frames(2);
        Global.OpenSettings();
        HostGame.Frames(2);
        Assert.Contains("settingsMenu/linkText: Linked!", HostGame.Screen());

        string id = null;
        // The id arrives in the callback a frame or two later; it matches the current id, so the
        // email login reaches the same account.
        playfab.LoginWithEmail("hunter@example.com", "secret123", r => id = r.PlayFabId);
        HostGame.Frames(2);
        Assert.Equal(playfab.playfabId, id);
    }

    [Fact]
    public void SoundAndMusicTogglesSwitchAndAreKeptAcrossARestartAndThePrivacyPolicyOpens()
    {
        BootTests.BootOnMap();
        // Sound is switched off from the map's toggle and music from the one in settings; with
        // both off, the master volume is 0.
        HostGame.Click("UI/soundToggle");
        Global.OpenSettings();
        HostGame.Frames(2);
        HostGame.Click("settingsMenu/musicToggle");
        Assert.Contains("soundToggle/toggleText: Off", HostGame.Screen());
        Assert.Contains("musicToggle/toggleText: Off", HostGame.Screen());
        Assert.Equal(0f, UIManager.Soundy.masterVolume);
        Global.OpenPrivacyPolicy();
        Assert.Equal("https://privacy-policy.example/privacy-notice", Application.lastOpenedURL);

        // After the restart both toggles still read Off and the volume is still 0, so the settings
        // were saved.
        Restart();
        Assert.Contains("soundToggle/toggleText: Off", HostGame.Screen());
        Assert.Contains("musicToggle/toggleText: Off", HostGame.Screen());
        Assert.Equal(0f, UIManager.Soundy.masterVolume);
        Global.OpenSettings();
        HostGame.Frames(2);
        // Settings' sounds toggle turns sound back on, which the map's toggle text and a volume
        // above zero both show.
        HostGame.Click("settingsMenu/soundsToggle");
        Assert.Contains("soundToggle/toggleText: On", HostGame.Screen());
        Assert.True(Object.FindObjectOfType<SoundManager>().soundsAudioSource.volume > 0f);
    }

    [Fact]
    public void TheTutorialAdvancesStepByStepOnWhatThePlayerDoes()
    {
        BootTests.FreshBoot();
        GameplaySimulator level = Global.activeSimulator;
        Assert.Equal(TutorialStep.TheyBeComing, Global.GetTutorialStep());
        Assert.Contains("tuturialKyle1", HostGame.Screen());
        // The first step moves on by itself; up to 40 half-second waits, 20 seconds in all, give
        // it time.
        for (int i = 0; i < 40 && Global.GetTutorialStep() == TutorialStep.TheyBeComing; i++)
        {
            HostGame.Wait(0.5f);
        }
        Assert.Equal(TutorialStep.TapSnailiens, Global.GetTutorialStep());
        Assert.Contains("tutorialKyle2", HostGame.Screen());
        // Up to ten taps, each made only while a tap charge is there, bring the second step to its
        // end.
        for (int i = 0; i < 10 && Global.GetTutorialStep() == TutorialStep.TapSnailiens; i++)
        {
            TapFrontEnemy(level);
        }
        Assert.Equal(TutorialStep.GatherCoins, Global.GetTutorialStep());
        Assert.Contains("tutorialKyle3", HostGame.Screen());
        // A save on pause writes the tutorial's first step to the file but leaves the game on its step.
        Player.ApplicationPause(true);
        Player.ApplicationPause(false);
        Assert.Equal(TutorialStep.GatherCoins, Global.GetTutorialStep());
        // Gathering coins finishes by itself within at most five seconds of waiting.
        for (int i = 0; i < 10 && Global.GetTutorialStep() == TutorialStep.GatherCoins; i++)
        {
            HostGame.Wait(0.5f);
        }
        Assert.Equal(TutorialStep.TapTowerSlot, Global.GetTutorialStep());
        Assert.Contains("tutorialKyle4", HostGame.Screen());

        // The slot tap taps no enemy, not even the one the last tap killed.
        int taps = Singleton<GameStats>.Instance.Taps;
        string objective = level.GetLevelController().objectiveText.text;
        // World point (-2, 1.5) is the tower slot, which the quit test also taps before buying a
        // tower.
        HostGame.Tap(new Vector2(-2, 1.5f));
        Assert.Equal(taps, Singleton<GameStats>.Instance.Taps);
        Assert.Equal(objective, level.GetLevelController().objectiveText.text);
        Assert.Equal(TutorialStep.SelectTower, Global.GetTutorialStep());
        Assert.Contains("tutorialKyle5", HostGame.Screen());
        // The second tower button with Buy places the tank turret, as the quit test's saved tower
        // data shows.
        HostGame.Click("TowerButton(Clone) #2");
        Assert.Equal(TutorialStep.BuyTower, Global.GetTutorialStep());
        HostGame.Click("BuyButton");
        HostGame.Frames(2);
        Assert.Equal(TutorialStep.FinishWave, Global.GetTutorialStep());
        // The step's text names how many Snailiens are left, taken from the level's objective
        // text.
        Assert.Contains("tutorialKyle7/textField: Crush " + level.GetLevelController().objectiveText.text + " more Snailiens to complete the wave", HostGame.Screen());

        // Up to 120 rounds of eight frames and a tap finish the first wave, which ends the
        // tutorial.
        for (int i = 0; i < 120 && Global.IsTutorial(); i++)
        {
            HostGame.Frames(8);
            TapFrontEnemy(level);
        }
        Assert.Equal(TutorialStep.Complete, Global.GetTutorialStep());
        // With the tutorial over, the bottom HUD, the speed control and the tap damage display are
        // shown.
        Assert.True(Global.gameplayUI.bottomHud.gameObject.activeSelf);
        Assert.True(Global.gameplayUI.speed.activeSelf && Global.gameplayUI.TapDamage.activeSelf);
        Assert.Contains("waveCompletedPopup/title: Wave 1 completed!", HostGame.Screen());
    }

    [Fact]
    public void TheTapChargeAndCrownsHintsShowOnceEach()
    {
        BootTests.BootOnMap();
        GameplaySimulator level = EnterLevelOne();
        // Tapping without waiting for charges empties them, which is what brings up the tap-charge
        // hint, within at most 30 taps.
        for (int i = 0; i < 30 && !Global.gameplayUI.tapacitorTutorial.activeSelf; i++)
        {
            TapFrontEnemy(level, false);
        }
        Assert.True(Global.gameplayUI.tapacitorTutorial.activeSelf);
        // The shown flag is kept in PlayerPrefs, so the hint closes after about three seconds and
        // does not come back on later taps.
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialTapacitor"));
        HostGame.Wait(3.5f);
        Assert.False(Global.gameplayUI.tapacitorTutorial.activeSelf);
        for (int i = 0; i < 3; i++)
        {
            TapFrontEnemy(level, false);
        }
        Assert.False(Global.gameplayUI.tapacitorTutorial.activeSelf);

        HostGame.Click("mapButton");
        HostGame.Wait(3);
        // The locked pin brings up the crowns hand and tooltip; a tap anywhere hides the hand and
        // records the hint as seen in the save, so a second click on the pin shows no hand.
        HostGame.Click("Pin 1-2");
        Assert.True(Global.gameplayUI.crownsHand.activeSelf);
        Assert.True(Global.gameplayUI.crownsTooltip.GetComponent<UIElement>().isVisible);
        HostGame.Tap(Vector2.zero);
        Assert.False(Global.gameplayUI.crownsHand.activeSelf);
        Assert.True(Global.gameSaveData.tutorialCrowns);
        HostGame.Click("Pin 1-2");
        Assert.False(Global.gameplayUI.crownsHand.activeSelf);
    }

    [Fact]
    public void QuitSavesTheGameAndTheNextStartGoesOnWhereItWas()
    {
        BootTests.BootOnMap();
        GameplaySimulator level = EnterLevelOne();
        // State is built up before quitting: a tower, a bonus, a completed quest, three won waves
        // and an instakill upgrade purchase.
        HostGame.Tap(new Vector2(-2, 1.5f));
        HostGame.Click("TowerButton(Clone) #2");
        HostGame.Click("BuyButton");
        HostGame.Frames(2);
        level.bonusManager.ActivateNewBonus();
        HostGame.Call("GlobalManager", "CompleteQuest");
        WinWaves(3);
        Global.OpenUpgrades();
        HostGame.Frames(2);
        HostGame.Click("InstakillUpgrade/buy");
        Global.CloseUpgrades();
        // The first Escape leaves the level for the map; the values are read there, and the second
        // Escape, now on the map, asks to quit.
        HostGame.Key(KeyCode.Escape);
        HostGame.Wait(3);
        BigInteger rubies = Global.GetRubies(), coins = level.GetCoins();
        LevelBonusId bonus = level.bonusManager.activeBonuses[0].bonusId;
        int quest = level.questManager.activeQuests[0].currentValue;
        HostGame.Key(KeyCode.Escape);
        Assert.True(HostGame.QuitRequested);

        Restart();
        Assert.Equal(TutorialStep.Complete, Global.GetTutorialStep());
        Assert.Equal(rubies, Global.GetRubies());
        Assert.Equal(1, Global.gameSaveData.crowns);
        Assert.Equal(2, Global.simulators.Count);
        GameplaySimulator loaded = Global.simulators[0];
        // Three waves were won, so the loaded level is on wave 4; its coins may have grown but
        // must not have fallen.
        Assert.Equal(4, loaded.CurrentWave);
        Assert.True(loaded.GetCoins() >= coins);
        Assert.Equal(TowerId.TankTurret, loaded.GetCurrentSaveData().towerData.Single().id);
        Assert.Equal(bonus, loaded.bonusManager.activeBonuses.Single().bonusId);
        Assert.Equal(quest, loaded.questManager.activeQuests[0].currentValue);
        Assert.Equal(0, Singleton<UpgradesManager>.Instance.instakillLevel);
        Assert.Contains("Pin 1-1/enabledObj/waveNumberText: 4", HostGame.Screen());

        // Saved on pause, with the server's answer; then killed twice after the load, before any save.
        Player.ApplicationPause(true);
        HostGame.Frames(2);
        Player.ApplicationPause(false);
        // Booting twice with no quit in between must still load wave 4.
        HostGame.Boot();
        HostGame.Wait(3);
        HostGame.Boot();
        HostGame.Wait(3);
        Assert.Equal(4, Global.simulators[0].CurrentWave);
    }

    [Fact]
    public void LeavingMidTutorialRestartsTheTutorialWithTheLevelFromItsDefaults()
    {
        BootTests.FreshBoot();
        // Debug coins are added and the game is saved by a pause while still in the tutorial.
        HostGame.Call("GlobalManager", "AddCoins");
        Player.ApplicationPause(true);
        Restart();
        Assert.Equal(TutorialStep.TheyBeComing, Global.GetTutorialStep());
        // 2000 is level 1-1's starting budget, so the added coins are gone.
        Assert.Equal(new BigInteger(2000), Global.activeSimulator.GetCoins());
        Assert.Contains("tuturialKyle1", HostGame.Screen());
    }

    [Fact]
    public void AFreeRubyGrantOnTheServerIsAddedOnceAtLoad()
    {
        BootTests.BootOnMap();
        // A new player starts with 300 rubies.
        Assert.Equal(new BigInteger(300), Global.GetRubies());
        PlayFab.PlayFabStandInServer.freeRubies = 25;
        // The server's grant of 25 is added on the next load and not again on the one after, with
        // no error logged.
        Restart();
        Assert.Equal(new BigInteger(325), Global.GetRubies());
        Restart();
        Assert.Equal(new BigInteger(325), Global.GetRubies());
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void DebugMenuHandlersDoWhatTheySay()
    {
        BootTests.BootOnMap();
        // On the map the debug menu shows without its in-level part, which appears only inside a
        // level.
        Global.ShowDebugMenu();
        Assert.False(Global.gameplayUI.ingameDebug[0].activeSelf);
        GameplaySimulator level = EnterLevelOne();
        Global.ShowDebugMenu();
        Assert.True(Global.gameplayUI.debug.isVisible);
        Assert.True(Global.gameplayUI.ingameDebug[0].activeSelf);

        Global.AddCoins();
        // The debug handler adds one million to the 2000 starting coins.
        Assert.Equal(new BigInteger(1002000), level.GetCoins());
        Global.CompleteQuest();
        Quest quest = level.questManager.activeQuests[0];
        // Completing a quest sets its value to the template's requirement at index 2.
        Assert.Equal(quest.template.requirement[2], quest.currentValue);
        level.bonusManager.ActivateNewBonus();
        Global.RemoveBonuses();
        Assert.Empty(level.bonusManager.activeBonuses);
        Global.WinWave();
        Assert.Equal(2, level.CurrentWave);
        Assert.True(Global.gameplayUI.waveCompletedPopup.isVisible);

        HostGame.Click("mapButton");
        HostGame.Wait(3);
        // Resetting from the map reloads the same simulator at wave 1, playing, back on the
        // tutorial's first step; FinishTutorial returns to the map with no level active.
        Global.ResetTutorial();
        HostGame.Wait(3);
        Assert.Equal(TutorialStep.TheyBeComing, Global.GetTutorialStep());
        Assert.Equal(level, Global.activeSimulator);
        Assert.Equal(1, level.Wave.waveNumber);
        Assert.Equal(SimulatorState.WavePlaying, level._simulatorState);
        Assert.Contains("tuturialKyle1", HostGame.Screen());
        Global.FinishTutorial();
        HostGame.Wait(3);
        Assert.Equal(TutorialStep.Complete, Global.GetTutorialStep());
        Assert.Null(Global.activeSimulator);
    }

    [Fact]
    public void EscapeQuitsFromTheMapAndFromTheTutorialButLeavesALevelForTheMap()
    {
        BootTests.BootOnMap();
        EnterLevelOne();
        // Inside a level Escape does not quit but returns to the map after the load; on the map it
        // asks to quit.
        HostGame.Key(KeyCode.Escape);
        Assert.False(HostGame.QuitRequested);
        HostGame.Wait(3);
        Assert.Null(Global.activeSimulator);
        HostGame.Key(KeyCode.Escape);
        Assert.True(HostGame.QuitRequested);
        Player.ApplicationQuit();
        // The quit writes the save, and its JSON holds the tutorial step under the key tS as a
        // number.
        Assert.Contains("\"tS\":" + (int)TutorialStep.Complete, PlayerPrefs.GetString("gameSave"));

        // During the tutorial Escape quits at once rather than leaving the level.
        BootTests.FreshBoot();
        HostGame.Key(KeyCode.Escape);
        Assert.True(HostGame.QuitRequested);
    }

    [Fact]
    public void FacebookInitialisesAtStartAndWithNobodyLoggedInNothingElseHappens()
    {
        BootTests.BootOnMap();
        FacebookManager facebook = Object.FindObjectOfType<FacebookManager>();
        Assert.NotNull(facebook);
        Assert.NotNull(facebook.imageDataStore);
        // Facebook is set up at start, nobody is logged in, and no error is logged.
        Assert.True(FB.IsInitialized);
        Assert.False(FB.IsLoggedIn);
        Assert.Equal(0, Debug.errorCount);
    }
}
