using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    // The tests keep their saves in a folder of their own, never in the player's.
    [ModuleInitializer]
    internal static void UseOwnDataFolder()
    {
        Environment.SetEnvironmentVariable("IONIC_DATA_DIR", Path.Combine(Path.GetTempPath(), "ionic-tests-" + Environment.ProcessId));
    }

    // A fresh save: no PlayerPrefs, a new server, the game booted through the host's builders.
    public static GlobalManager FreshBoot()
    {
        PlayerPrefs.DeleteAll();
        PlayFab.PlayFabStandInServer.Reset();
        HostGame.Boot();
        HostGame.Wait(5);
        return GlobalManager.Instance;
    }

    // A save with the tutorial done: the game starts on the world map, level 1 playing headless.
    public static GlobalManager BootOnMap(string save = null)
    {
        PlayerPrefs.DeleteAll();
        PlayFab.PlayFabStandInServer.Reset();
        PlayerPrefs.SetString("gameSave", save ?? "{\"tS\":" + (int)TutorialStep.Complete + "}");
        HostGame.Boot();
        HostGame.Wait(3);
        return GlobalManager.Instance;
    }

    [Fact]
    public void FreshStartSignsInReachesTheMapAndOpensTheTutorialLevelWithEnemies()
    {
        GlobalManager global = FreshBoot();
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("playfabId")));
        Assert.True(SceneManager.GetSceneByName("WorldMap").isLoaded);
        Assert.True(SceneManager.GetSceneByName("level1").isLoaded);
        Assert.Single(global.simulators);
        GameplaySimulator level = global.activeSimulator;
        Assert.Equal("w1l1", level.levelData.levelId);
        Assert.Equal(SimulatorRenderingState.Rendering, level.renderingState);
        Assert.NotEmpty(level.GetEnemies());
        Assert.Contains("open: topHud, tuturialKyle1", HostGame.Screen());
    }

    [Fact]
    public void SavedGameWithTheTutorialDoneStartsOnTheMapWithLevelOnePlayingHeadless()
    {
        GlobalManager global = BootOnMap();
        Assert.Null(global.activeSimulator);
        Assert.False(SceneManager.GetSceneByName("level1").isLoaded);
        Assert.Equal(SimulatorRenderingState.Headless, global.simulators[0].renderingState);
        Assert.NotEmpty(global.simulators[0].GetEnemies());
    }
}
