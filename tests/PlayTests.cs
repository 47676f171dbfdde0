/*
 * Integration tests that play levels through the HostGame harness. Level and Boot build JSON save
 * strings and boot onto the world map through BootTests.BootOnMap. Tests then take one of two
 * routes. One steps a GameplaySimulator by hand with Run, Spawned and Hit while it stays headless.
 * The other enters a level on screen with clicks through Enter, lets HostGame's clock drive it,
 * and reads results from HostGame.Screen() text. Boot has to run before Enter or any simulator
 * access, since the helpers reach the levels through GlobalManager's simulators and
 * activeSimulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Level 1: one spawner at (-8, 0), path (-6, 0) (0, 0) (0, 4) (6, 4), slots 0 (-2, 1.5), 1 (2, 2), 2 (1, 6); waves
// cycle Normal, Normal, Boss; enemy reward 100, wave reward 10 x 100, boss 10 rubies and a crown.
public class PlayTests
{
    // A level's save record: started, 2000 coins, towers (slot, kind, damage) aiming at the first creep, range 3.
    static string Level(string id, int wave, string hitpoints = "0", params (int slot, TowerId kind, int damage)[] towers)
    {
        // Coins, hitpoints, damage, upgrade cost and range go in as quoted strings, while wave,
        // slot and tower kind are bare numbers. With no towers the list is empty, so Level("w1l2",
        // 1) ends in "\"towers\":[]}".
        return "{\"id\":\"" + id + "\",\"w\":" + wave + ",\"c\":\"2000\",\"hp\":\"" + hitpoints + "\",\"s\":true,\"u\":true,\"towers\":["
            + string.Join(",", towers.Select(t => "{\"s\":" + t.slot + ",\"id\":" + (int)t.kind + ",\"t\":2,\"st\":3,\"l\":\"1\",\"d\":\""
            + t.damage + "\",\"up\":\"500\",\"tv\":\"500\",\"r\":\"3\"}")) + "]}";
    }

    // Tutorial done, the given crowns and rubies, on the world map.
    static GlobalManager Boot(int crowns, string rubies, params string[] levels)
    {
        // Each level record is joined into the "lvls" array. Rubies are quoted like the other big
        // amounts, and crowns are a bare number.
        return BootTests.BootOnMap("{\"tS\":" + (int)TutorialStep.Complete + ",\"c\":" + crowns + ",\"r\":\"" + rubies + "\",\"lvls\":["
            + string.Join(",", levels) + "]}");
    }

    /// <summary>
    /// Level 1 at wave 1 with a micro turret of damage 30 on slot 0 and a tank of damage 60 on slot
    /// 1. Several tests use it so that creeps die without taps.
    /// </summary>
    static readonly string Guarded = Level("w1l1", 1, "0", (0, TowerId.MicroTurret, 30), (1, TowerId.TankTurret, 60));

    /// <summary>
    /// Clicks the level's pin and waits two frames for its popup. It then clicks Play and waits two
    /// seconds, and returns the simulator shown on screen.
    /// </summary>
    static GameplaySimulator Enter(string pin)
    {
        HostGame.Click(pin);
        HostGame.Frames(2);
        HostGame.Click("playButton");
        HostGame.Wait(2);
        return GlobalManager.Instance.activeSimulator;
    }

    static void WaitFor(Func<bool> condition, float seconds = 30)
    {
        // Steps at most seconds / Step frames and stops early once the condition holds. The final
        // Assert checks it again, so running out of time fails the test.
        for (int i = 0; i < seconds / HostGame.Step && !condition(); i++)
        {
            HostGame.Frames(1);
        }
        Assert.True(condition());
    }

    // Runs one level's simulation as GlobalManager.UpdateSimulators does, frame by frame.
    static void Run(GameplaySimulator level, float seconds)
    {
        // Only this simulator advances, not HostGame's clock, so other levels and the UI stay
        // where they are.
        for (int i = 0; i < seconds / HostGame.Step; i++)
        {
            level.UpdateSimulation(HostGame.Step);
        }
    }

    // The wave restarts and runs until an enemy of that kind walks in.
    static EnemyData Spawned(GameplaySimulator level, EnemyId kind)
    {
        // The loop is capped at 900 steps. If the kind never appears, First throws instead of
        // returning.
        level.RestartWave();
        for (int i = 0; i < 900 && !level.GetEnemies().Any(e => e.id == kind); i++)
        {
            level.UpdateSimulation(HostGame.Step);
        }
        return level.GetEnemies().First(e => e.id == kind);
    }

    // A bullet (or the given tower's projectile) of that damage reaching the enemy; true if it died.
    static bool Hit(GameplaySimulator level, EnemyData enemy, long damage, TowerId tower = TowerId.MicroTurret)
    {
        // The projectile properties come from the tower's prefab, so the hit follows that tower's
        // rules. Calling OnProjectileReachedEnemy directly skips the projectile's flight.
        ProjectileProperties bullet = level.towerCollection.GetPrefab(tower).GetComponent<TowerController>().projectile;
        DamageInfo info = new DamageInfo { damage = damage, projectilesProperties = bullet };
        level.OnProjectileReachedEnemy(new ProjectileData(enemy.position, bullet, enemy) { damage = info });
        return !level.GetEnemies().Contains(enemy);
    }

    [Fact]
    public void WavesPlayHeadlessInEveryUnlockedLevelAndEachKillPaysItsReward()
    {
        GlobalManager global = Boot(1, "300", Guarded, Level("w1l2", 1));
        GameplaySimulator one = global.simulators[0], two = global.simulators[1];
        int kills = 0;
        one.OnEnemyKilled.AddListener((e, s) => kills++);
        // On the map both levels play headless for eight seconds of HostGame time.
        HostGame.Wait(8);
        // At least three kills, but fewer than the wave needs, so no wave reward is mixed into the
        // coin check below.
        Assert.InRange(kills, 3, one.Wave.killsRequired - 1);
        // Headless, each kill pays its 100 at once, with no coin to collect.
        Assert.Equal(2000 + 100 * kills, (int)one.GetCoins());
        // Level 2's first wave spawns only what its rules unlock by wave 1; from (-8, 2) the Ufo takes the flying path.
        Assert.NotEmpty(two.GetEnemies());
        Assert.All(two.GetEnemies(), e => Assert.Contains(e.id, new[] { EnemyId.Snailien, EnemyId.Ufo, EnemyId.Guardian }));
        // From that spawner the Ufo follows 2 waypoints and walkers follow 4.
        Assert.All(two.GetEnemies().Where(e => e.startPosition == new Vector2(-8, 2)),
            e => Assert.Equal(e.id == EnemyId.Ufo ? 2 : 4, e.waypoints.Count));
        // Every enemy has moved off its start point.
        Assert.All(two.GetEnemies(), e => Assert.NotEqual(e.startPosition, e.position));
    }

    [Fact]
    public void EnemyKindsBehaveAsTheirDataClassesSay()
    {
        // Both levels start at wave 5 with hitpoints "1000", and only level 2's simulator is
        // stepped below.
        GlobalManager global = Boot(1, "300", Level("w1l1", 5, "1000"), Level("w1l2", 5, "1000"));
        GameplaySimulator one = global.simulators[0], two = global.simulators[1];

        // The Guardian's shield (its own hitpoints) takes tower hits; once it breaks the Guardian runs faster.
        EnemyData guardian = Spawned(two, EnemyId.Guardian);
        // The first 1000 damage goes to the shield, so hitpoints stay at 1500 and the speed stays
        // 0.8.
        Hit(two, guardian, 1000);
        Assert.Equal(1500, (int)guardian.hitpoints);
        Assert.Equal(0.8f, guardian.GetSpeed());
        // The second 1000 breaks the shield; damage beyond it isn't carried into the hitpoints,
        // which stay 1500.
        Hit(two, guardian, 1000);
        Assert.Equal(1500, (int)guardian.hitpoints);
        Assert.Equal(1.2f, guardian.GetSpeed());
        // With a shield of 0 percent, tower hits go to the hitpoints.
        (two.enemyCollection.GetPrefab(EnemyId.Guardian).GetComponent<EnemyController>().properties as GuardianProperties).shieldHpPercentageOfGuardianHitpoints = 0;
        guardian = Spawned(two, EnemyId.Guardian);
        // 1500 - 400 = 1100, taken straight from the hitpoints.
        Hit(two, guardian, 400);
        Assert.Equal(1100, (int)guardian.hitpoints);

        // The Vampire waits regenDelay after a hit, then regenerates.
        EnemyData vampire = Spawned(two, EnemyId.Vampire);
        Hit(two, vampire, 500);
        // 0.2 s is still inside the regen delay, so the hitpoints stay at 1500 - 500 = 1000.
        Run(two, 0.2f);
        Assert.Equal(1000, (int)vampire.hitpoints);
        Run(two, 1);
        // After a further second it has regenerated some, but not back to 1500.
        Assert.InRange((int)vampire.hitpoints, 1001, 1499);

        // Each hit slows the Centurion, down to its minimum speed.
        EnemyData centurion = Spawned(two, EnemyId.Centurion);
        for (int i = 0; i < 10; i++)
        {
            Hit(two, centurion, 1);
        }
        // Ten one-damage hits take the speed to 0.7, and ten more to 0.4, compared to three
        // decimals.
        Assert.Equal(0.7f, centurion.GetSpeed(), 3);
        for (int i = 0; i < 10; i++)
        {
            Hit(two, centurion, 1);
        }
        Assert.Equal(0.4f, centurion.GetSpeed(), 3);

        // The Lich King lies untargetable under its tombstone, revives at half health, and dies for good the second time.
        EnemyData lich = Spawned(two, EnemyId.LichKing);
        // 2500 damage doesn't remove it; it turns into the untargetable tombstone instead.
        Assert.False(Hit(two, lich, 2500));
        Assert.True(lich.untargetable);
        Run(two, 2.1f);
        // After 2.1 s it revives with 1250, half of 2500.
        Assert.Equal(1250, (int)lich.hitpoints);
        Assert.False(lich.untargetable);
        BigInteger coins = two.GetCoins();
        Assert.True(Hit(two, lich, 1250));
        // The reward is paid once, only on the second death.
        Assert.Equal(coins + two.GetEnemyReward(), two.GetCoins());

        // A Ufo releases a Snailien, a Trojan one to three; neither counts as a kill.
        EnemyData ufo = Spawned(two, EnemyId.Ufo);
        Assert.True(Hit(two, ufo, 100000));
        // Exactly one summoned Snailien appears, at the spot where the Ufo died.
        Assert.Single(two.GetEnemies(), e => e.summoned && e.id == EnemyId.Snailien && e.position == ufo.position);
        EnemyData trojan = Spawned(one, EnemyId.Trojan);
        Assert.True(Hit(one, trojan, 100000));
        Assert.InRange(one.GetEnemies().Count(e => e.summoned && e.id == EnemyId.Snailien), 1, 3);
        // Level 1's kill count stays 0 although the Trojan died, so the Trojan's death isn't
        // counted either.
        Assert.Equal(0, one.WaveStats.numKilled);
    }

    [Fact]
    public void ASplashKillingTheLastTwoCreepsTheWaveNeedsCompletesItOnce()
    {
        GlobalManager global = Boot(0, "300", Level("w1l1", 1));
        GameplaySimulator level = global.simulators[0];
        int completed = 0;
        level.OnWaveCompleted.AddListener(s => completed++);
        // Three seconds of play so that at least two enemies have spawned.
        Run(level, 3);
        List<EnemyData> last = level.GetEnemies().Take(2).ToList();
        // Both enemies are stacked on one point so that one splash reaches both.
        last.ForEach(e => e.position = last[0].position);
        // One kill short of completion, so each of the two kills would complete the wave on its
        // own. completed == 1 shows the second kill doesn't complete it again.
        level.WaveStats.numKilled = level.Wave.killsRequired - 1;
        Hit(level, last[0], 100000, TowerId.TankTurret);
        Assert.Equal(1, completed);
        // The wave has advanced exactly once, from 1 to 2.
        Assert.Equal(2, level.CurrentWave);
    }

    [Fact]
    public void TowersPickTargetsByModeAndMovementAndFireTheirKindsOfProjectiles()
    {
        GlobalManager global = Boot(0, "300", Level("w1l1", 1));
        GameplaySimulator level = global.simulators[0];
        List<WaypointData> path = level.levelData.spawners[0].paths[0].path;
        List<EnemyData> enemies = level.GetEnemies();
        // Enemies placed by hand on level 1's path, around slot 0 (-2, 1.5).
        EnemyData Place(EnemyId kind, float x, float y, int waypoint, int hitpoints)
        {
            // The enemy is built from its kind's data and put on the spawner's first path, headed
            // for the given waypoint. It is added to the list that Shot hands to the tower.
            EnemyData e = EnemyFactory.GetEnemyData(kind, level.enemyCollection);
            e.id = kind;
            e.position = new Vector2(x, y);
            e.waypoints = path;
            e.targetWaypointIndex = waypoint;
            e.SetHitpoints(hitpoints);
            enemies.Add(e);
            return e;
        }
        TowerData Tower(TowerId kind, TargetingMode mode)
        {
            // The slot object is inactive, so its TowerSlot's Awake and Start don't run.
            // RemoveTower(0) clears the previous tower before each AddTower.
            GameObject slot = new GameObject("slot");
            slot.SetActive(false);
            TowerSlot s = slot.AddComponent<TowerSlot>();
            level.RemoveTower(0);
            TowerData t = level.AddTower(s, kind);
            t.targetingMode = mode;
            return t;
        }
        // One logic step of the tower; null means no shot this frame, and Single throws if a step
        // fires more than one projectile.
        ProjectileData Shot(TowerData tower) => tower.UpdateLogic(HostGame.Step, enemies)?.Single();
        // The tower's shot flies to its target and hits.
        void Land(TowerData tower)
        {
            ProjectileData shot = Shot(tower);
            // Steps the projectile until it reports that it has arrived. There is no step cap.
            while (!shot.UpdateLogic(HostGame.Step, enemies))
            {
            }
            level.OnProjectileReachedEnemy(shot);
        }

        // Targeting: front is at waypoint 2, so it is farthest along. back sits behind at waypoint
        // 1. The flyer has the least hitpoints, 10, and middle the most, 90.
        enemies.Clear();
        EnemyData back = Place(EnemyId.Snailien, -4, 0, 1, 50), middle = Place(EnemyId.Shroomy, -2, 0, 1, 90);
        EnemyData front = Place(EnemyId.Snailien, 0, 1, 2, 70);
        EnemyData flyer = Place(EnemyId.Ufo, -1, 2, 1, 10);
        Assert.Same(front, Shot(Tower(TowerId.MicroTurret, TargetingMode.FirstCreep)).target);
        Assert.Same(back, Shot(Tower(TowerId.MicroTurret, TargetingMode.LastCreep)).target);
        Assert.Same(flyer, Shot(Tower(TowerId.MicroTurret, TargetingMode.LowestHp)).target);
        Assert.Same(middle, Shot(Tower(TowerId.MicroTurret, TargetingMode.HighestHp)).target);
        // The tank shoots ground only; the laser's magic can't touch a Vampire.
        enemies.Clear();
        Place(EnemyId.Ufo, -1, 2, 1, 10);
        // With only a Ufo present the tank returns no shot.
        Assert.Null(Shot(Tower(TowerId.TankTurret, TargetingMode.FirstCreep)));
        enemies.Clear();
        Place(EnemyId.Vampire, -2, 0, 1, 90);
        Assert.Null(Shot(Tower(TowerId.LaserTower, TargetingMode.FirstCreep)));

        // The tank's shell splashes the ground enemies within its radius of the first creep.
        enemies.Clear();
        EnemyData hit = Place(EnemyId.Snailien, -2, 0, 1, 50), near = Place(EnemyId.Snailien, -1.5f, 0, 1, 50);
        EnemyData far = Place(EnemyId.Snailien, -4.5f, 0, 1, 50);
        Land(Tower(TowerId.TankTurret, TargetingMode.FirstCreep));
        // hit and near, 0.5 apart, each lose 4. far, 2.5 away from hit, keeps its 50.
        Assert.Equal(new[] { 46, 46, 50 }, new[] { hit, near, far }.Select(e => (int)e.hitpoints));
        // Frost slows what it hits; the laser's shot starts on its target.
        Land(Tower(TowerId.FrostTower, TargetingMode.FirstCreep));
        // Frost hits near, the first creep, and not hit; the laser check below also starts on
        // near.
        Assert.True(near.Frozen && !hit.Frozen);
        Assert.Equal(near.position, Shot(Tower(TowerId.LaserTower, TargetingMode.FirstCreep)).position);
        // The tracker's seeker (damage 2) adds damage for the 2.9 it flew: x (1 + 2.9 * 0.5), rounded down.
        Land(Tower(TowerId.TrackerTower, TargetingMode.LastCreep));
        // 2 × (1 + 2.9 × 0.5) = 4.9, rounded down to 4, so far goes from 50 to 46.
        Assert.Equal(46, (int)far.hitpoints);
        // The BB gun fires faster with every shot at the same target.
        TowerData bb = Tower(TowerId.BBGunTower, TargetingMode.FirstCreep);
        List<int> shots = new List<int>();
        // Records the frame of each of four shots. The loop has no cap, so a tower that never
        // fires hangs the test.
        for (int frame = 0; shots.Count < 4; frame++)
        {
            if (Shot(bb) != null)
            {
                shots.Add(frame);
            }
        }
        // The gaps between shots are 30, 27 and 24 frames, each one 3 frames shorter.
        Assert.Equal(new[] { 30, 27, 24 }, shots.Zip(shots.Skip(1), (a, b) => b - a));
        Assert.Equal(ProjectileId.TinyTracker, Shot(Tower(TowerId.TinyTracker, TargetingMode.FirstCreep)).properties.id);
    }

    [Fact]
    public void TheLevelOnScreenShowsItsFightWithVisualsFromThePools()
    {
        Boot(0, "300", Guarded);
        GameplaySimulator level = Enter("Pin 1-1");
        // On screen, each enemy's visuals are active.
        Assert.All(level.GetEnemies(), e => Assert.True(e.enemyVisuals.activeInHierarchy));
        // A kill leaves an explosion and a coin; the coin flies to the counter with its text and pays.
        WaitFor(() => UnityEngine.Object.FindObjectsOfType<EnemyDeathController>().Any()
            && UnityEngine.Object.FindObjectsOfType<CoinController>().Any());
        // 30 is the micro turret's damage in Guarded.
        Assert.Contains("DamageText(Clone)/text: 30", HostGame.Screen());
        BigInteger coins = level.GetCoins();
        // On screen the kill's 100 is paid only after its coin reaches the counter, unlike the
        // headless payment.
        WaitFor(() => HostGame.Screen().Contains("CoinText(Clone)/text: +100"));
        WaitFor(() => level.GetCoins() != coins);
        Assert.Equal(coins + 100, level.GetCoins());
        // A tapped enemy now and then says something.
        for (int i = 0; i < 10 && !HostGame.Screen().Contains("CreepText(Clone)/text:"); i++)
        {
            HostGame.Tap(level.GetEnemies().Last().position);
        }
        Assert.Matches("CreepText\\(Clone\\)/text: (Ouch!|Hey!|Stop it!)", HostGame.Screen());
        // Creeps drawn from the pool again stay in the ground creeps' draw order range.
        Assert.All(level.GetEnemies().SelectMany(e => e.enemyVisuals.GetComponentsInChildren<SpriteRenderer>(true)), r => Assert.InRange(r.sortingOrder, 0, 2499));
    }

    [Fact]
    public void ACompletedWavesPopupPaysItsRewardWhenClosedAndTheNextWaveStartsFromItsHide()
    {
        Boot(0, "300", Guarded);
        GameplaySimulator level = Enter("Pin 1-1");
        WaitFor(() => level._simulatorState == SimulatorState.WaveCompleted);
        // Three more seconds pass with the popup still up and the state still WaveCompleted; on
        // screen the next wave waits for the popup.
        HostGame.Wait(3);
        Assert.Contains("waveCompletedPopup/title: Wave 1 completed!", HostGame.Screen());
        Assert.Contains("waveCompletedPopup/rewardValue: 1000", HostGame.Screen());
        Assert.Equal(SimulatorState.WaveCompleted, level._simulatorState);
        BigInteger coins = level.GetCoins();
        HostGame.Click("waveCompletedPopup/closeButton");
        HostGame.Frames(2);
        // Closing pays the wave reward of 10 × 100 = 1000 and starts wave 2.
        Assert.Equal(coins + 1000, level.GetCoins());
        Assert.Equal(SimulatorState.WavePlaying, level._simulatorState);
        Assert.Contains("waveNumber: Wave 2", HostGame.Screen());
        Assert.DoesNotContain("waveCompletedPopup", HostGame.Screen());
    }

    [Fact]
    public void ABossWavePaysRubiesAndACrownAndItsCountdownStartsTheNextWave()
    {
        // Wave 3 is the Boss wave of the Normal, Normal, Boss cycle.
        GlobalManager global = Boot(0, "300", Level("w1l1", 3, "0", (0, TowerId.MicroTurret, 30), (1, TowerId.TankTurret, 60)));
        GameplaySimulator level = Enter("Pin 1-1");
        WaitFor(() => level._simulatorState == SimulatorState.WaveCompleted);
        Assert.Contains("bossWaveComplete/rubies: 10", HostGame.Screen());
        Assert.Contains("bossWaveComplete/crowns: 1", HostGame.Screen());
        // The crown is credited at completion, while the rubies stay at 300 until the countdown
        // ends.
        Assert.Equal(1, global.gameSaveData.crowns);
        Assert.Equal(300, (int)global.GetRubies());
        WaitFor(() => level._simulatorState == SimulatorState.WavePlaying, 12);
        // When the next wave starts, 300 + 10 = 310 rubies, and the wave number is 4.
        Assert.Equal(310, (int)global.GetRubies());
        Assert.Equal(4, level.CurrentWave);
    }

    [Fact]
    public void AFailedWaveContinuesForDoublingRubiesOpensTheShopWhenShortAndOtherwiseRestarts()
    {
        // 15 rubies is enough for the first continue (10) but not the second (20).
        GlobalManager global = Boot(0, "15", Level("w1l1", 1));
        GameplaySimulator level = Enter("Pin 1-1");
        WaitFor(() => level._simulatorState == SimulatorState.WaveFailed);
        Assert.Contains("waveFailedPopup/title: Wave 1 lost!", HostGame.Screen());
        Assert.Contains("waveFailedPopup/continueText: Continue 10", HostGame.Screen());
        int enemies = level.GetEnemies().Count;
        HostGame.Click("continueButton");
        HostGame.Frames(2);
        // 15 - 10 = 5.
        Assert.Equal(5, (int)global.GetRubies());
        Assert.Equal(SimulatorState.WavePlaying, level._simulatorState);
        // Continuing keeps the enemies that were on the path, plus at most one.
        Assert.InRange(level.GetEnemies().Count, enemies, enemies + 1);

        WaitFor(() => level._simulatorState == SimulatorState.WaveFailed);
        Assert.Contains("continueText: Continue 20", HostGame.Screen());
        HostGame.Click("continueButton");
        HostGame.Frames(2);
        // With 5 rubies against a price of 20, the shop opens and nothing is charged.
        Assert.Contains("shop/gameplay", HostGame.Screen());
        Assert.Equal(5, (int)global.GetRubies());
        HostGame.Call("GlobalManager", "CloseShop");
        // After closing the shop, nine seconds later the wave is still failed. It restarts within
        // the next three seconds, and the restart clears the fail count.
        HostGame.Wait(9);
        Assert.Equal(SimulatorState.WaveFailed, level._simulatorState);
        WaitFor(() => level._simulatorState == SimulatorState.WavePlaying, 3);
        Assert.Equal(0, level.WaveStats.numFails);
        Assert.Equal(5, (int)global.GetRubies());
    }

    [Fact]
    public void TheSpeedButtonCyclesTheLevelThroughOneTwoAndThreeTimesSpeed()
    {
        GlobalManager global = Boot(0, "300", Level("w1l1", 1));
        GameplaySimulator level = Enter("Pin 1-1");
        // Each click moves the speed from 1 to 2 to 3 and back to 1. Arrow 1 lights from 2×, arrow
        // 2 only at 3×.
        foreach ((float speed, bool arrow1, bool arrow2) in new[] { (2f, true, false), (3f, true, true), (1f, false, false) })
        {
            HostGame.Click("speed");
            Assert.Equal(speed, level.GameplaySpeed);
            Assert.Equal(arrow1, global.gameplayUI.speedArrows[0].gameObject.activeSelf);
            Assert.Equal(arrow2, global.gameplayUI.speedArrows[1].gameObject.activeSelf);
        }
        // One more click sets 2×.
        HostGame.Click("speed");
        EnemyData snailien = level.GetEnemies().First(e => e.id == EnemyId.Snailien);
        Vector2 from = snailien.position;
        HostGame.Frames(1);
        // The expected distance for a single frame is 2 × Step, compared to three decimals.
        Assert.Equal(2 * HostGame.Step, Vector2.Distance(from, snailien.position), 3);
    }

    [Fact]
    public void BackOnTheMapTheLevelIsSavedUnloadedAndPlaysOnHeadlessWithTheOthers()
    {
        GlobalManager global = Boot(1, "300", Guarded, Level("w1l2", 1));
        // Level 1 is picked up before level 2 is entered, and it is never shown in this test.
        GameplaySimulator one = global.simulators[0], two = Enter("Pin 1-2");
        Assert.True(SceneManager.GetSceneByName("level2").isLoaded);
        HostGame.Click("mapButton");
        HostGame.Wait(2);
        Assert.False(SceneManager.GetSceneByName("level2").isLoaded);
        Assert.Null(global.activeSimulator);
        Assert.Equal(SimulatorRenderingState.Headless, two.renderingState);
        // The save written to PlayerPrefs includes level 2.
        Assert.Contains("\"w1l2\"", PlayerPrefs.GetString("gameSave"));
        Assert.Contains("Pin 1-2", HostGame.Screen());

        // Level 1, never on screen, is paid its wave reward at once; level 2 restarts each failed wave.
        int fails = 0;
        two.OnWaveFailed.AddListener(s => fails++);
        WaitFor(() => one._simulatorState == SimulatorState.WaveCompleted);
        // Off screen the completion pays at once: 2000, plus 100 per kill, plus the wave reward of
        // 1000.
        Assert.Equal(2000 + 100 * one.WaveStats.numKilled + 1000, (int)one.GetCoins());
        HostGame.Wait(5);
        // Five seconds later wave 2 is playing without any input.
        Assert.Equal(SimulatorState.WavePlaying, one._simulatorState);
        Assert.Equal(2, one.CurrentWave);
        // Level 2 has no towers, so it fails; afterwards it is playing again.
        WaitFor(() => fails > 0);
        Assert.Equal(SimulatorState.WavePlaying, two._simulatorState);

        // Escape leaves a level for the map too.
        Enter("Pin 1-1");
        HostGame.Key(KeyCode.Escape);
        HostGame.Wait(2);
        Assert.False(SceneManager.GetSceneByName("level1").isLoaded);
        Assert.Null(global.activeSimulator);
    }

    [Fact]
    public void WhilePlayingEachCollectIntervalAddsTheLevelsIdleIncome()
    {
        Boot(0, "300", Level("w1l1", 1));
        GameplaySimulator level = Enter("Pin 1-1");
        HostGame.Wait(1);
        Assert.Equal(2000, (int)level.GetCoins());
        // Setting the collect time to now makes income due on the next frame.
        level.GetCurrentSaveData().idleIncomeCollectTimestamp = DateTime.Now.ToString();
        HostGame.Frames(1);
        // One collection adds 100, which shows in the income text.
        Assert.Equal(2100, (int)level.GetCoins());
        Assert.Contains("UI/coins/incomeText: 2100", HostGame.Screen());
        // The next collection is set 290 to 300 seconds ahead, so two more seconds add nothing.
        Assert.InRange((level.GetCollectTimestamp() - DateTime.Now).TotalSeconds, 290, 300);
        HostGame.Wait(2);
        Assert.Equal(2100, (int)level.GetCoins());
    }

    [Fact]
    public void ABossInALevelOffScreenDoesNotRenameTheWaveOnScreen()
    {
        // Level 2 starts at wave 3, its boss wave, while level 1 is on screen.
        GlobalManager global = Boot(1, "300", Level("w1l1", 1), Level("w1l2", 3));
        Enter("Pin 1-1");
        global.simulators[1].RestartWave();
        WaitFor(() => global.simulators[1].WaveStats.bossSpawned);
        // The on-screen wave box still reads level 1's "Wave 1".
        Assert.Contains("UI/waveBox/waveNumber: Wave 1", HostGame.Screen());
    }
}
