/*
 * Runs one tower-defense level as a simulation that works with or without visuals. It holds the
 * enemies, towers, projectiles and spawners and moves them each tick. Wave progress, coins,
 * hitpoints and idle income all live in a single save-data object, which is loaded at start and
 * handed back for saving. Init must run first, and nothing moves until FirstStart sets the started
 * flag. After that, the caller drives UpdateSimulation, UpdateTapDamage and UpdateIdleIncome every
 * frame. When renderingState is Rendering, spawns, kills and rewards also create pooled
 * GameObjects; otherwise kill rewards go straight into the coin total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using DG.Tweening;
using System;
using BigInteger = System.Numerics.BigInteger;


/// <summary>
/// Its logic does not depend on the Unity frame loop: every update is pushed in by a caller with
/// its own deltaTime, so the same code can advance a level while it is not on screen.
/// </summary>
public class GameplaySimulator : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Inspector-assigned configuration. levelData supplies the spawner list and tower-slot
    /// positions, the collections map data ids to prefabs, and pricingData gives the purchase price
    /// of a new tower.
    /// </summary>
    public GameplayData gameplayData;
    public LevelData levelData;
    public EnemyCollection enemyCollection;
    public TowerCollection towerCollection;
    public ProjectileCollection projectileCollection;
    public VisualsCollection visualsCollection;
    public WaveData wavesData;
    public PricingData pricingData;

    /// <summary>
    /// Rebuilt by CheckForTowerUpgrades after Load and after every AddCoins; it holds each tower
    /// whose upgradePrice is at most the current coin total.
    /// </summary>
    [HideInInspector]
    public List<TowerData> upgradeableTowers;

    /// <summary>
    /// The setter calls OnRenderingStateChanged before storing the value, so CreateVisuals runs
    /// while _renderingState still holds the old state. Assigning a non-Rendering value always
    /// writes the save to PlayerPrefs, even when it was already non-Rendering.
    /// </summary>
    public SimulatorRenderingState renderingState
    {
        get{ return _renderingState; } 
        set { OnRenderingStateChanged(value);_renderingState = value; }
    }

    /// <summary>
    /// The wave number lives in levelSaveData, so it is saved with everything else; it cannot be
    /// read before Init creates levelSaveData.
    /// </summary>
    public int CurrentWave
    {
        get { return levelSaveData.waveNumber; }
        set { levelSaveData.waveNumber = value; }
    }

    /// <summary>
    /// Changed only by IncreaseGameplaySpeed; Load and leaving the Rendering state reset it to
    /// gameplayData.gameSpeed.
    /// </summary>
    public float GameplaySpeed
    {
        get { return _gameplaySpeed; }
    }

    #region SaveData

    /// <summary>
    /// The wave's base enemy health: each spawned enemy gets a percentage of it, and WaveCompleted
    /// grows it for the next wave.
    /// </summary>
    public BigInteger Hitpoints
    {
        get
        {
            return levelSaveData.hitPoints;
        }
        set
        {
            levelSaveData.hitPoints = value;
        }      
    }
    #endregion

    /// <summary>
    /// Init sets this to Paused; UpdateSimulation advances the world only while it is WavePlaying.
    /// </summary>
    [HideInInspector]
    public SimulatorState _simulatorState = SimulatorState.WavePlaying;


    /// <summary>
    /// tapDamage is rebuilt in Init from tapDamageProperties and starts with its full capacity.
    /// </summary>
    public TapDamageProperties tapDamageProperties;
    public TapDamage tapDamage;

    /// <summary>
    /// Both managers are replaced with new instances on every Init, from the quest and bonus data
    /// in the save.
    /// </summary>
    public QuestManager questManager;
    public LevelBonusManager bonusManager;

    public string mapDisplayName;
    [HideInInspector]
    public string shortName;

    #region Classes

    /// <summary>
    /// A concrete subclass of the generic UnityEvent. Init replaces every event instance with a new
    /// one, so listeners added before Init are dropped.
    /// </summary>
    [HideInInspector]
    public class EnemySpawnedEvent : UnityEvent<EnemyData>
    {

    }
    [HideInInspector]
    public EnemySpawnedEvent OnEnemySpawned;


    [HideInInspector]
    public class EnemyKilledEvent : UnityEvent<EnemyData, GameplaySimulator>
    {

    }
    [HideInInspector]
    public EnemyKilledEvent OnEnemyKilled;

    public class WaveStartedEvent : UnityEvent<GameplaySimulator>
    {

    }

    [HideInInspector]
    public WaveStartedEvent OnWaveStarted;

    [HideInInspector]
    public class WaveFailedEvent : UnityEvent<GameplaySimulator>
    {

    }
    public WaveFailedEvent OnWaveFailed;

    [HideInInspector]
    public class WaveCompletedEvent : UnityEvent<GameplaySimulator>
    {

    }
    public WaveCompletedEvent OnWaveCompleted;

    [HideInInspector]
    public class IdleIncomeEvent : UnityEvent<BigInteger, GameplaySimulator>
    {

    }
    public IdleIncomeEvent OnIdleIncome;
    #endregion

    /// <summary>
    /// Raised from AddCoins, before upgradeableTowers is refreshed.
    /// </summary>
    [HideInInspector]
    public UnityEvent OnCoinsChanged;

    /// <summary>
    /// Backing field for renderingState; most methods branch on this field directly, so they skip
    /// the setter's side effects.
    /// </summary>
    SimulatorRenderingState _renderingState;

    float _gameplaySpeed;

    /// <summary>
    /// Replaced by GenerateWaveData; the death of a boss Trojan can overwrite its killsRequired.
    /// </summary>
    Wave _waveData;
    public Wave Wave
    {
        get
        {
            return _waveData;
        }
    }

    /// <summary>
    /// Created once in Load; StartWave resets its counters for each wave instead of replacing it.
    /// </summary>
    WaveStats _waveStats;
    public WaveStats WaveStats
    {
        get
        {
            return _waveStats;
        }
    }


    /// <summary>
    /// enemies and projectiles start empty on Load. spawners refers to the same List object as
    /// levelData.spawners rather than a copy, so spawner state lives in the level asset's list.
    /// </summary>
    List<EnemyData> enemies;
    List<TowerData> towers;
    List<ProjectileData> projectiles;
    List<SpawnerData> spawners;

    /// <summary>
    /// Filled lazily by GetLevelController.
    /// </summary>
    LevelController _levelController;

    /// <summary>
    /// The single save object for the level: Load copies fields into it, play changes it in place,
    /// and GetCurrentSaveData returns this same instance.
    /// </summary>
    LevelSaveData levelSaveData;
    #endregion


    /// <summary>
    /// Returns the live list, so any change the caller makes alters the simulation.
    /// </summary>
    public List<EnemyData> GetEnemies()
    {
        return enemies;
    }

    /// <summary>
    /// FindObjectOfType scans the scene. If no LevelController exists, null is returned, and the
    /// search repeats on the next call because nothing is cached.
    /// </summary>
    public LevelController GetLevelController()
    {
        if (_levelController == null)
            _levelController = FindObjectOfType<LevelController>();
        return _levelController;
    }

    /// <summary>
    /// Order matters here. upgradeableTowers must exist before Load, because Load ends with
    /// CheckForTowerUpgrades, which clears that list. The quest and bonus managers are built after
    /// Load so they see the loaded wave and coins. GenerateWaveData needs CurrentWave, which Load
    /// sets.
    /// </summary>
    public void Init(LevelSaveData saveData)
    {
        OnEnemyKilled = new EnemyKilledEvent();
        OnEnemySpawned = new EnemySpawnedEvent();
        OnWaveFailed = new WaveFailedEvent();
        OnWaveCompleted = new WaveCompletedEvent();
        OnIdleIncome = new IdleIncomeEvent();
        OnCoinsChanged = new UnityEvent();

        OnWaveStarted = new WaveStartedEvent();

        // Paused keeps UpdateSimulation from moving anything until StartWave switches to
        // WavePlaying.
        _simulatorState = SimulatorState.Paused;

        upgradeableTowers = new List<TowerData>();

        // A fresh object receives selected fields from saveData; the passed-in object itself is
        // not kept.
        levelSaveData = new LevelSaveData();
        levelSaveData.unlocked = true;
        Load(saveData);

        LoadBonuses(saveData);
        LoadQuests(saveData);

        GenerateWaveData();

        // The tap meter starts full, at tapDamageProperties.capacity.
        tapDamage = new TapDamage();
        tapDamage.properties = tapDamageProperties;
        tapDamage.currentCapacity = tapDamageProperties.capacity;
        tapDamage.simulator = this;
    }

    /// <summary>
    /// Does nothing when the slot has no tower. It neither refunds coins nor refreshes
    /// upgradeableTowers or the slot's free graphic; UpdateVisuals re-syncs those markers.
    /// </summary>
    public void RemoveTower(int slotId)
    {
        TowerData towerToRemove = towers.Find(t => t.slot == slotId);
        if (towerToRemove != null)
        {
            towers.Remove(towerToRemove);
            DestroyImmediate(towerToRemove.towerVisuals);
        }
    }

    public void RemoveTower(TowerSlot slot)
    {
        RemoveTower(slot.id);
    }


    /// <summary>
    /// Returns null when the slot already holds a tower, and leaves coins untouched, so the caller
    /// must charge the price. Three ids get a TowerData subclass, and any other id gets the base
    /// class.
    /// </summary>
    public TowerData AddTower(TowerSlot slot, TowerId id)
    {
        for (int i = 0; i < towers.Count; i++)
        {
            if (slot.id == towers[i].slot)
                return null;
        }

        TowerData data;
        if (id == TowerId.BBGunTower)
        {
            data = new BBGunTowerData();
        }
        else
        if (id == TowerId.LaserTower)
        {
            data = new LaserTowerData();
        }
        else
        if (id == TowerId.TinyTracker)
        {
            data = new TinyTrackerTowerData();
        }
        else
        {
            data = new TowerData();
        }
        data.id = id;
        data.slot = slot.id;
        data.uId = (uint)UnityEngine.Random.Range(0, uint.MaxValue);

        // Stats the save does not carry come from the prefab's TowerController: properties and
        // projectile. A new tower starts at level 1 with the base damage and range.
        GameObject towerPrefab = towerCollection.GetPrefab(data);
        data.properties = towerPrefab.GetComponent<TowerController>().properties;
        data.level = 1;
        data.damage = data.properties.baseDamage;
        data.range = data.properties.range;


        // Both fields start at the purchase price, so the first upgrade costs the same as buying
        // the tower.
        data.upgradePrice = pricingData.GetPriceOfTower(id);
        data.totalValue = pricingData.GetPriceOfTower(id);
        data.targetingMode = TargetingMode.HighestHp;
        // Towers with a limited set of targeting modes get a random allowed mode; all others use
        // HighestHp.
        if (data.properties.limitedTargetingMode)
            data.targetingMode = data.properties.allowedTargetingMode[UnityEngine.Random.Range(0, data.properties.allowedTargetingMode.Count)];

        data.selectedTargeting = data.properties.canTargetByMovement;

        data.projectileProperties = towerPrefab.GetComponent<TowerController>().projectile;

        towers.Add(data);

        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            // worldPositionStays false makes the tower take the slot transform's placement. The
            // slot's free-slot graphic is hidden because the slot is now taken.
            data.towerVisuals = GameObject.Instantiate(towerPrefab);
            data.towerVisuals.transform.SetParent(GetLevelController().GetSlotForId(slot.id), false);
            data.position = levelData.GetTowerSlot(slot.id).position;
            GetLevelController().GetSlotForId(slot.id).GetComponent<TowerSlot>().GetFreeGraphics().SetActive(false);
        }
        else
        {
            data.position = levelData.GetTowerSlot(slot.id).position;
        }

        return data;
    }

    /// <summary>
    /// Rebuilds a tower from saved values rather than defaults. properties and projectileProperties
    /// are not saved, so they are read again from the prefab. The free-slot graphic is left for
    /// CreateVisuals or UpdateVisuals to hide.
    /// </summary>
    void LoadTower(TowerSaveData towerSaveData)
    {
        TowerData data;
        if (towerSaveData.id == TowerId.BBGunTower)
        {
            data = new BBGunTowerData();
        }
        else
        if (towerSaveData.id == TowerId.LaserTower)
        {
            data = new LaserTowerData();
        }
        else
            if (towerSaveData.id == TowerId.TinyTracker)
        {
            data = new TinyTrackerTowerData();
        }
        else
        {
            data = new TowerData();
        }
        data.id = towerSaveData.id;
        data.targetingMode = towerSaveData.targeting;
        data.selectedTargeting = towerSaveData.selectedTargeting;
        data.slot = towerSaveData.slotId;
        data.level = towerSaveData.level;
        data.damage = towerSaveData.damage;
        data.range = towerSaveData.range;
        data.upgradePrice = towerSaveData.upgradePrice;
        data.totalValue = towerSaveData.totalValue;
        data.uId = towerSaveData.uId;

        GameObject towerPrefab = towerCollection.GetPrefab(data);
        data.properties = towerPrefab.GetComponent<TowerController>().properties;
        data.projectileProperties = towerPrefab.GetComponent<TowerController>().projectile;

        towers.Add(data);

        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            data.towerVisuals = GameObject.Instantiate(towerPrefab);
            data.towerVisuals.transform.SetParent(GetLevelController().GetSlotForId(data.slot), false);           
        }
        data.position = levelData.GetTowerSlot(data.slot).position;
    }



    /// <summary>
    /// Applies numLevels upgrades in one step, without charging coins or changing totalValue; price
    /// and damage growth come from ProgressionHelper. Range grows linearly and is then capped:
    /// range 3, rangeUpgrade 0.5 and 4 levels gives 5, lowered to maxTowerRange if that is smaller.
    /// </summary>
    public void UpgradeTower(TowerData tower, int numLevels = 1)
    {
        tower.level += numLevels;
        tower.upgradePrice = ProgressionHelper.GetNextUpgradeCost(tower.upgradePrice, tower.properties.upgradeMultiplier, numLevels);
        tower.damage = ProgressionHelper.GetNextDamage(tower.damage, tower.properties.damageUpgradeMultiplier, tower.properties.baseDamage, numLevels);
        tower.range += numLevels * tower.properties.rangeUpgrade;
        tower.range = Mathf.Min(tower.range, Singleton<GlobalManager>.Instance.settings.maxTowerRange);

        questManager.OnTowerUpgrade(tower);
    }

    /// <summary>
    /// Existing quest progress comes from the save, and the templates come from the global
    /// settings.
    /// </summary>
    public void LoadQuests(LevelSaveData data)
    {
        questManager = new QuestManager();
        questManager.Init(data.questData, Singleton<GlobalManager>.Instance.settings.quests, this);
    }

    public void LoadBonuses(LevelSaveData data)
    {
        bonusManager = new LevelBonusManager();
        bonusManager.Init(data.bonusData, Singleton<GlobalManager>.Instance.settings.bonuses, this);
    }

    /// <summary>
    /// Discards any live enemies, towers and projectiles and rebuilds state from data. Zero or
    /// missing values fall back to defaults. Reward and idle income defaults are stored as strings
    /// and parsed with BigInteger.Parse, which throws if the string is not an integer.
    /// </summary>
    public void Load(LevelSaveData data)
    {
        enemies = new List<EnemyData>();
        spawners = levelData.spawners;

        towers = new List<TowerData>();

        projectiles = new List<ProjectileData>();
        _waveStats = new WaveStats();


        CurrentWave = data.waveNumber;

        levelSaveData.id = data.id;
        levelSaveData.coins = data.coins;
        levelSaveData.hitPoints = data.hitPoints;
        levelSaveData.enemyReward = data.enemyReward;
        levelSaveData.idleIncome = data.idleIncome;
        levelSaveData.secondsToCollect = data.secondsToCollect;

        if (levelSaveData.hitPoints == 0)
            levelSaveData.hitPoints = gameplayData.baseHitpoints;

        if (levelSaveData.enemyReward == 0)
            levelSaveData.enemyReward = BigInteger.Parse(gameplayData.baseReward);

        if (levelSaveData.idleIncome == 0)
            levelSaveData.idleIncome = BigInteger.Parse(gameplayData.baseIdleIncome);

        if (levelSaveData.secondsToCollect <= 0)
            levelSaveData.secondsToCollect = Singleton<GlobalManager>.Instance.settings.idleIncomeSecondsForCollect;

        // With no stored timestamp, the first collection is scheduled one full interval from now.
        // The timestamp is kept as a string in the round-trip (ISO 8601) format, which
        // DateTime.Parse reads back in any culture.
        if(data.idleIncomeCollectTimestamp == null)
            levelSaveData.idleIncomeCollectTimestamp = System.DateTime.Now.AddSeconds(GetSecondsToCollect()).ToString("o");
        else
            levelSaveData.idleIncomeCollectTimestamp = data.idleIncomeCollectTimestamp;

        // Each load starts at the base speed, whatever speed was chosen before.
        _gameplaySpeed = gameplayData.gameSpeed;

        // Tower visuals are created here only if rendering is already on; otherwise CreateVisuals
        // makes them later.
        for (int i = 0; i < data.towerData.Count; i++)
        {
            LoadTower(data.towerData[i]);
        }

        levelSaveData.started = data.started;

        // Runs last, so coins and every loaded tower's upgradePrice are in place before the
        // comparison.
        CheckForTowerUpgrades();
    }

    /// <summary>
    /// Parses the stored round-trip string on every call.
    /// </summary>
    public DateTime GetCollectTimestamp()
    {
        return System.DateTime.Parse(levelSaveData.idleIncomeCollectTimestamp);
    }

    /// <summary>
    /// Fills the tower, quest and bonus lists from live state and returns the same levelSaveData
    /// instance, so later play keeps changing the returned object. Scalars such as coins, hitpoints
    /// and the wave number are already kept in it.
    /// </summary>
    public LevelSaveData GetCurrentSaveData()
    {
        levelSaveData.towerData = new List<TowerSaveData>();

        for (int i = 0; i < towers.Count; i++)
        {
            TowerSaveData towerSaveData = new TowerSaveData();
            towerSaveData.id = towers[i].id;
            towerSaveData.targeting = towers[i].targetingMode;
            towerSaveData.selectedTargeting = towers[i].selectedTargeting;
            towerSaveData.slotId = towers[i].slot;
            towerSaveData.level = towers[i].level;
            towerSaveData.damage = towers[i].damage;
            towerSaveData.range = towers[i].range;
            towerSaveData.totalValue = towers[i].totalValue;
            towerSaveData.upgradePrice = towers[i].upgradePrice;
            towerSaveData.uId = towers[i].uId;

            levelSaveData.towerData.Add(towerSaveData);
        }

        levelSaveData.questData = new List<QuestSaveData>();
        // The null check sits in the loop condition, so a manager without an active list saves an
        // empty list.
        for (int i = 0; questManager.activeQuests != null && i < questManager.activeQuests.Count; i++)
        {
            QuestSaveData questSaveData = new QuestSaveData();
            questSaveData.id = questManager.activeQuests[i].id;
            questSaveData.currentValue = questManager.activeQuests[i].currentValue;
            questSaveData.difficulty = questManager.activeQuests[i].difficulty;
            questSaveData.enemyId = questManager.activeQuests[i].enemyId;
            questSaveData.towerId = questManager.activeQuests[i].towerId;            
            // The uIds list is assigned, not copied.
            questSaveData.uIds = questManager.activeQuests[i].uIds;

            questSaveData.enemyReward = questManager.activeQuests[i].enemyReward;

            levelSaveData.questData.Add(questSaveData);
        }

        levelSaveData.bonusData = new List<BonusSaveData>();
        for (int i = 0; bonusManager.activeBonuses != null && i < bonusManager.activeBonuses.Count; i++)
        {
            BonusSaveData bonusSaveData = new BonusSaveData();
            bonusSaveData.id = bonusManager.activeBonuses[i].bonusId;

            levelSaveData.bonusData.Add(bonusSaveData);
        }
    
        return levelSaveData;
    }

    

    #region Managing coins etc

    public BigInteger GetCoins()
    {
        return levelSaveData.coins;
    }

    /// <summary>
    /// The total changes by val, which may be negative to spend coins. Listeners run before
    /// upgradeableTowers is refreshed, so a handler that reads it sees the previous list.
    /// </summary>
    public void AddCoins(BigInteger val)
    {
        levelSaveData.coins += val;

        OnCoinsChanged.Invoke();

        CheckForTowerUpgrades();
    }

    /// <summary>
    /// towers is null until Load has run, which the early return covers.
    /// </summary>
    void CheckForTowerUpgrades()
    {
        if (towers == null)
            return;

        upgradeableTowers.Clear();
        for (int i = 0; i < towers.Count; i++)
        {
            if (towers[i].upgradePrice <= levelSaveData.coins)
                upgradeableTowers.Add(towers[i]);
        }
    }
    #endregion

    #region Idle Income
    /// <summary>
    /// An upgrade level of -1 means no upgrade. Otherwise that level's seconds are subtracted: a
    /// base of 60 with an upgrade of 15 gives a 45-second interval.
    /// </summary>
    public float GetSecondsToCollect()
    {
        if (Singleton<UpgradesManager>.Instance.idleIncomeCollectLevel > -1)
        {
            return levelSaveData.secondsToCollect - Singleton<UpgradesManager>.Instance.upgradesData.idleCollectTime[Singleton<UpgradesManager>.Instance.idleIncomeCollectLevel].seconds;
        }
        return levelSaveData.secondsToCollect;
    }

    /// <summary>
    /// The stored timestamp is when the next collection falls due, and moving it back one interval
    /// gives the start of the current interval. Example with a 60-second interval: due at 10:00:00,
    /// now 10:02:30. The interval started at 09:59:00, so the difference is 210 s: three
    /// collections with 30 s left over, and the next timestamp becomes 10:03:00. Advancing the
    /// timestamp stops the same time from being paid twice. Before the due time it returns 0.
    /// </summary>
    public BigInteger CheckIdleIncome()
    {
        System.DateTime date = System.DateTime.Parse(levelSaveData.idleIncomeCollectTimestamp);
        System.DateTime current = System.DateTime.Now;

        if (current >= date)
        {
            double timeDifference = (System.DateTime.Now - date.AddSeconds(-GetSecondsToCollect())).TotalSeconds;
            int numCollections = (int)(timeDifference / GetSecondsToCollect());
            double timeLeftUntilTimestamp = timeDifference - (numCollections * (int)GetSecondsToCollect());
            levelSaveData.idleIncomeCollectTimestamp = System.DateTime.Now.AddSeconds(GetSecondsToCollect() - timeLeftUntilTimestamp).ToString("o");

            // Collections up to idleIncomeTimeCap pay fully, and the rest pay a percentage. With a
            // cap of 3600 s, 60 s intervals, income 10 and 20 percent, 100 collections pay 600 +
            // 400 * 20 / 100 = 680.
            BigInteger cappTimeValue = (int)(Singleton<GlobalManager>.Instance.settings.idleIncomeTimeCap / GetSecondsToCollect()) * GetIdleIncome();
            BigInteger idleIncome = numCollections * GetIdleIncome();

            if(idleIncome > cappTimeValue)
            {
                idleIncome = cappTimeValue + (idleIncome - cappTimeValue) * Singleton<GlobalManager>.Instance.settings.idleIncomePercentageAfterTimeCap / 100;
            }

            return idleIncome;
        }
        return 0;
    }
    #endregion

    #region General updates

    /// <summary>
    /// Uses the same schedule as CheckIdleIncome but fires OnIdleIncome with one interval's income,
    /// however many intervals have passed. It then moves the timestamp to the next point on the
    /// interval grid.
    /// </summary>
    public void UpdateIdleIncome(float deltaTime)
    {
        if (!levelSaveData.started)
            return;
        
        System.DateTime date = System.DateTime.Parse(levelSaveData.idleIncomeCollectTimestamp);
        System.DateTime current = System.DateTime.Now;

        if (current >= date)
        {
            double timeDifference = (System.DateTime.Now - date.AddSeconds(-GetSecondsToCollect())).TotalSeconds;
            int numCollections = (int)(timeDifference / GetSecondsToCollect());
            double timeLeftUntilTimestamp = timeDifference - (numCollections * (int)GetSecondsToCollect());

            OnIdleIncome.Invoke(GetIdleIncome(), this);

            levelSaveData.idleIncomeCollectTimestamp = System.DateTime.Now.AddSeconds(GetSecondsToCollect() - timeLeftUntilTimestamp).ToString("o");
        }
    }

    /// <summary>
    /// Tap damage does not advance before FirstStart.
    /// </summary>
    public void UpdateTapDamage(float deltaTime)
    {
        if (!levelSaveData.started)
            return;

        tapDamage.Update(deltaTime);
    }

    /// <summary>
    /// Simulated time is deltaTime times the speed: 0.016 at speed 3 gives 0.048. Because of the
    /// order, projectiles fired and enemies spawned this tick first move on the next tick.
    /// </summary>
    public void UpdateSimulation(float deltaTime)
    {
        if (!levelSaveData.started)
            return;

        if (_simulatorState == SimulatorState.WavePlaying)
        {

            float time = deltaTime * _gameplaySpeed;
            UpdateProjectiles(time);
            UpdateEnemies(time);
            UpdateTowers(time);
            UpdateSpawners(time);
        }
    }

    /// <summary>
    /// A projectile that hits with a live target is removed inside OnProjectileReachedEnemy; one
    /// without a target is removed here. Either way the element at i leaves the list, so i-- keeps
    /// the next projectile from being skipped.
    /// </summary>
    void UpdateProjectiles(float time)
    {
        for (int i = 0; i < projectiles.Count; i++)
        {
            bool hitTarget = projectiles[i].UpdateLogic(time, enemies);
            if (_renderingState == SimulatorRenderingState.Rendering)
            {
                projectiles[i].UpdateVisuals();
            }
            if (hitTarget)
            {
                if(projectiles[i].target != null)
                    OnProjectileReachedEnemy(projectiles[i]);
                else
                {
                    if (_renderingState == SimulatorRenderingState.Rendering)
                    {
                        projectiles[i].projectileVisuals.GetComponent<ProjectileController>().Kill();
                    }
                    projectiles.Remove(projectiles[i]);
                }
                i--;
            }
        }
    }

    /// <summary>
    /// The MagicTowers bonus scales the time passed to a magical tower's update rather than its
    /// damage. A bonus value of 50 gives 1.5, so that tower's logic runs as if one and a half times
    /// the time had passed.
    /// </summary>
    void UpdateTowers(float time)
    {       
        for (int i = 0; i < towers.Count; i++)
        {
            float damageMultiplier = 1f;
            if (bonusManager.HasActiveBonus(LevelBonusId.MagicTowers) && towers[i].properties.damageType.HasFlag( Immunity.Magical))
            {
                damageMultiplier = (Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.MagicTowers).value + 100f) / 100f;
            }

            List<ProjectileData> spawnedProjectiles = towers[i].UpdateLogic(time * damageMultiplier, enemies);
            if (spawnedProjectiles != null)
            {
                for (int j = 0; j < spawnedProjectiles.Count; j++)
                {
                    ProjectileData projectile = spawnedProjectiles[j];
                    if (projectile != null)
                    {
                        // Each bonus raises a new projectile's damage by its percent when
                        // canTargetByMovement equals that movement class: a value of 25 turns 200
                        // damage into 250.
                        if (bonusManager.HasActiveBonus(LevelBonusId.GroundTurret) && towers[i].properties.canTargetByMovement == EnemyMovementClass.Ground )
                        {
                            projectile.damage.damage = projectile.damage.damage * (Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.GroundTurret).value + 100) / 100;
                        }

                        if (bonusManager.HasActiveBonus(LevelBonusId.AerialTowers) && towers[i].properties.canTargetByMovement == EnemyMovementClass.Air)
                        {
                            projectile.damage.damage = projectile.damage.damage * (Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.AerialTowers).value + 100) / 100;
                        }

                        // The projectile joins the simulation even when it has no prefab or
                        // nothing is rendered.
                        projectiles.Add(projectile);

                        GameObject prefab = projectileCollection.GetPrefab(projectile);
                        if (prefab != null && _renderingState == SimulatorRenderingState.Rendering)
                        {
                            // Pooled visuals are set up relative to the level transform, then
                            // moved under enemiesContainer.
                            ObjectPool pool = PoolManager.GetPool(prefab);
                            GameObject projectileUI = pool.GetObject();
                            projectileUI.GetComponent<ProjectileController>().Init(projectile.position, GetLevelController().transform, pool);
                            projectile.projectileVisuals = projectileUI;
                            projectile.projectileVisuals.transform.parent = GetLevelController().enemiesContainer;
                        }
                    }
                }
            }
            if (_renderingState == SimulatorRenderingState.Rendering)
            {
                towers[i].RotateTower(true);
            }
        }
    }

    /// <summary>
    /// The CreepSpawnTime bonus slows every spawner's timer: a value of 20 gives 0.8 of the elapsed
    /// time.
    /// </summary>
    void UpdateSpawners(float time)
    {
        for (int i = 0; i < spawners.Count; i++)
        {
            float spawnTimeMultiplier = 1f;
            if (bonusManager.HasActiveBonus(LevelBonusId.CreepSpawnTime))
            {
                spawnTimeMultiplier *= (100 - Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.CreepSpawnTime).value) / 100f;
            }

            if (spawners[i].UpdateLogic(time * spawnTimeMultiplier))
            {
                // The bossSpawned flag is passed in, and set once a boss appears; while rendering,
                // the first boss also switches the music.
                EnemyData spawnData = spawners[i].Spawn(_waveStats.bossSpawned, enemyCollection);
                if (spawnData.isBoss)
                {
                    _waveStats.bossSpawned = true;
                    if (renderingState == SimulatorRenderingState.Rendering)
                    {
                        Singleton<MusicManager>.Instance.PlayGameMusic(true);
                    }
                }
                GameObject prefab = enemyCollection.GetPrefab(spawnData);
                if (prefab != null)
                {
                    spawnData.properties = prefab.GetComponent<EnemyController>().properties;
                    // Health is the wave Hitpoints times the truncated hpPercentage: 1000 with
                    // 150.7 gives 1500 before the boss multiplier is applied.
                    spawnData.SetHitpoints(Hitpoints * (int)spawnData.properties.hpPercentage / 100, gameplayData.bossHpMultiplier);

                    // Health reductions stack multiplicatively: 1500 with CreepsHP at 20 and
                    // FlyingUnits at 10 becomes 1200, then 1080. maxHitpoints is reset each time
                    // so the enemy starts at full health.
                    if (bonusManager.HasActiveBonus(LevelBonusId.CreepsHP))
                    {
                        spawnData.hitpoints = spawnData.hitpoints  * (100 - Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.CreepsHP).value) / 100;
                        spawnData.maxHitpoints = spawnData.hitpoints;
                    }

                    if (bonusManager.HasActiveBonus(LevelBonusId.FlyingUnits) && spawnData.properties.movement == EnemyMovementClass.Air)
                    {
                        spawnData.hitpoints = spawnData.hitpoints * (100 - Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.FlyingUnits).value) / 100;
                        spawnData.maxHitpoints = spawnData.hitpoints;
                    }


                    if (_renderingState == SimulatorRenderingState.Rendering)
                    {
                        ObjectPool pool = PoolManager.GetPool(prefab);
                        GameObject enemyUI = pool.GetObject();
                        enemyUI.GetComponent<EnemyController>().Init(spawnData, GetLevelController().transform, pool);
                        enemyUI.GetComponent<EnemyController>().id = spawnData.id;
                        spawnData.enemyVisuals = enemyUI;
                        spawnData.UpdateOrientation();
                        enemyUI.transform.parent = GetLevelController().enemiesContainer;
                    }
                    if (spawnData.isBoss)
                    {
                        _waveStats.bossName = spawnData.properties.enemyName;
                    }
                }
                // Every spawned enemy is added and announced whether or not a prefab was found.
                enemies.Add(spawnData);
                OnEnemySpawned.Invoke(spawnData);
            }
        }
    }

    /// <summary>
    /// CreepSpeed slows only ground enemies: a value of 25 runs them on 0.75 of the time. An enemy
    /// that reaches the end is removed inside OnEnemyReachedEnd, hence i--. The loop still finishes
    /// this tick after a failure, so several enemies can add to numFails.
    /// </summary>
    void UpdateEnemies(float time)
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            float speedMultiplier = 1f;
            if (enemies[i].properties.movement == EnemyMovementClass.Ground && bonusManager.HasActiveBonus(LevelBonusId.CreepSpeed))
            {
                speedMultiplier *= (100 - Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.CreepSpeed).value) / 100f;
            }

            bool hitEnd = enemies[i].DoUpdate(time * speedMultiplier);
            if (_renderingState == SimulatorRenderingState.Rendering)
            {
                enemies[i].UpdateVisuals();
            }
            if (hitEnd)
            {
                OnEnemyReachedEnd(enemies[i]);
                i--;
            }
        }
    }

    /// <summary>
    /// Handles one hit. Tracker damage, the critical roll and the splash choice all change the
    /// projectile's single DamageInfo, so every splash victim takes the same boosted damage.
    /// </summary>
    public void OnProjectileReachedEnemy(ProjectileData projectile)
    {
        projectiles.Remove(projectile);
        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            projectile.projectileVisuals.GetComponent<ProjectileController>().Kill();
        }

        if (projectile.properties.id == ProjectileId.Tracker)
        {
            // Fixed-point scaling keeps five decimals in integer math: damage 200 after a distance
            // of 1.5 gives 150000, so 200 * 150000 / 100000 = 300 is added, for 500 in all.
            var distance = projectile.GetDistanceTravelled() * projectile.properties.distanceMultiplier;
            projectile.damage.damage += projectile.damage.damage * (int)(distance * 100000) / 100000;
        }

        var criticalChance = Singleton<UpgradesManager>.Instance.GetCriticalChance();
        // Random.Range(0, 100) returns an integer from 0 to 99, so a chance of 25 passes for 25 of
        // those 100 values.
        if (criticalChance > 0f && UnityEngine.Random.Range(0, 100) < criticalChance)
        {
            projectile.damage.isCritical = true;
            projectile.damage.damage = projectile.damage.damage * Singleton<UpgradesManager>.Instance.GetCriticalMultiplier();
        }

        if (projectile.damage.projectilesProperties.splashDamage)
        {
            // Victims are collected first because EnemyKilled removes from enemies, which would
            // break a foreach running over that list. Only ground enemies within splashRadius are
            // hit.
            List<EnemyData> enemiesDamaged = new List<EnemyData>();
            foreach (EnemyData enemy in enemies)
            {               
                if (Vector2.Distance(enemy.position, projectile.position) <= projectile.properties.splashRadius && enemy.properties.movement == EnemyMovementClass.Ground)
                {
                    enemiesDamaged.Add(enemy);
                }
            }

            foreach (EnemyData enemy in enemiesDamaged)
            {
                
                bool killed = enemy.DoDamage(projectile.damage);

                SpawnDamageText(enemy.enemyVisuals, projectile.damage, killed);

                if (killed)
                {
                    EnemyKilled(enemy, projectile.damage);
                }
            }
        }
        else
        {
            bool killed = projectile.target.DoDamage(projectile.damage);

            SpawnDamageText(projectile.target.enemyVisuals, projectile.damage, killed);

            if (killed)
            {
                EnemyKilled(projectile.target, projectile.damage);
            }
        }
    }


    #endregion

    #region Tap

    /// <summary>
    /// Runs only if tapDamage allows the tap; otherwise the global manager is told there are no
    /// taps left. Each tap removes 100/taps percent: 10 base taps and hpPercentage 150 give 15
    /// taps, or 6.67 percent, while hpPercentage 5 truncates to 0 and is raised to 1. Boss taps
    /// come from settings and are halved by BossDD with integer division, so 5 becomes 2.
    /// </summary>
    public void OnEnemyTapped(EnemyData enemy, bool freeTap = false)
    {
        if (tapDamage.Consume(freeTap))
        {
            Singleton<GlobalManager>.Instance.EnemyTapped(enemy);

            Singleton<GameStats>.Instance.Taps++;

            questManager.OnEnemyTapped(enemy);


            DamageInfo info = new DamageInfo();
            info.source = DamageInfo.DamageSource.Tap;
            int taps = tapDamageProperties.tapsForBaseHpKill;
            if (enemy.isBoss)
            {
                taps = Singleton<GlobalManager>.Instance.settings.tapsForBossKill;
                if (bonusManager.HasActiveBonus(LevelBonusId.BossDD))
                    taps = taps / 2;
            }
            else
            {
                taps = (int)(taps * enemy.properties.hpPercentage / 100f);
                taps = Mathf.Max(1, taps);
            }
            info.damagePercentage = 100f / taps;

            bool killed = false;

            float instakillChance = Singleton<UpgradesManager>.Instance.GetInstakillChance();
            // Special effects are checked in a fixed order, and each branch returns, so one tap
            // applies at most one of them. Each check draws a new random number, so later chances
            // shrink: with 10 percent instakill, stun effectively fires 9 percent of the time. A
            // fractional chance such as 2.5 passes on 0, 1 and 2, which is 3 percent.
            if (instakillChance > 0f && !enemy.isBoss && UnityEngine.Random.Range(0, 100) < instakillChance)
            {
                info.damagePercentage = 100;
                // Instakill skips DoDamage and pays out through EnemyKilled; bosses are excluded.
                EnemyKilled(enemy, info);
                SpawnText(enemy.position, "INSTAKILL!!");
                return;
            }

            float stunChance = Singleton<UpgradesManager>.Instance.GetStunChance();
            // An enemy that is already stunned cannot be stunned again. This branch shows stun
            // text instead of damage text.
            if (stunChance > 0f && !enemy.Stunned && UnityEngine.Random.Range(0, 100) < stunChance)
            {
                EnemyStunned(enemy, 2f);
                SpawnStunText(enemy.position, "STUN!", 2f);
                killed = enemy.DoDamage(info);
                if (killed)
                {
                    EnemyKilled(enemy, info);
                }
                else
                {
                    if (enemy.id == EnemyId.GoldGoblin)
                    {
                        // A Gold Goblin that survives a tap drops a coin worth a truncated
                        // percentage of the enemy reward: reward 40 with coinPercentageDrop 25
                        // drops 10.
                        SpawnCoin(enemy.position, GetEnemyReward() * (int)(enemy.properties as GoldGoblinProperties).coinPercentageDrop / 100);
                    }
                }
                return;
            }

            float coldFingerChance = Singleton<UpgradesManager>.Instance.GetColdFingersChance();
            if (coldFingerChance > 0f && UnityEngine.Random.Range(0, 100) < coldFingerChance)
            {
                info.coldFinger = true;
                info.coldFingerDuration = 3f;
                info.coldFingerModifier = 0.5f;
                killed = enemy.DoDamage(info);
                SpawnDamageText(enemy.enemyVisuals, info, killed);
                if (killed)
                {
                    EnemyKilled(enemy, info);
                }
                else
                {
                    if (enemy.id == EnemyId.GoldGoblin)
                    {
                        SpawnCoin(enemy.position, GetEnemyReward() * (int)(enemy.properties as GoldGoblinProperties).coinPercentageDrop / 100);
                    }
                }
                return;
            }

            float teleportationChance = Singleton<UpgradesManager>.Instance.GetTeleportationChance();
            if (teleportationChance > 0f && UnityEngine.Random.Range(0, 100) < teleportationChance)
            {
                killed = enemy.DoDamage(info);
                if (killed)
                {
                    EnemyKilled(enemy, info);
                }
                else
                {
                    // Only an enemy that survives is teleported.
                    Teleport(enemy);
                    if (enemy.id == EnemyId.GoldGoblin)
                    {
                        SpawnCoin(enemy.position, GetEnemyReward() * (int)(enemy.properties as GoldGoblinProperties).coinPercentageDrop / 100);
                    }
                }
                return;
            }

            float knockBackChance = Singleton<UpgradesManager>.Instance.GetKnockBackChance();

            if (knockBackChance > 0f && UnityEngine.Random.Range(0, 100) < knockBackChance)
            {
                Knockback(enemy);
                SpawnText(enemy.position, "KNOCKBACK!");
                killed = enemy.DoDamage(info);
                if (killed)
                {
                    EnemyKilled(enemy, info);
                }
                else
                {
                    if (enemy.id == EnemyId.GoldGoblin)
                    {
                        SpawnCoin(enemy.position, GetEnemyReward() * (int)(enemy.properties as GoldGoblinProperties).coinPercentageDrop / 100);
                    }
                }
                return;
            }

            // The ruby and coin thief rolls are reached only when no special effect fired, and
            // both can pay on the same tap. The stolen coin is one tenth of the enemy reward.
            float rubyThiefChance = Singleton<UpgradesManager>.Instance.GetRubyThiefChance();
            if(rubyThiefChance > 0f && UnityEngine.Random.Range(0, 100) < rubyThiefChance)
            {
                SpawnRuby(enemy.position);
            }

            float coinThiefChance = Singleton<UpgradesManager>.Instance.GetCoinThiefChance();
            if (coinThiefChance > 0f && UnityEngine.Random.Range(0, 100) < coinThiefChance)
            {
                SpawnCoin(enemy.position, GetEnemyReward() / 10, false, true);
            }

            killed = enemy.DoDamage(info);

            SpawnDamageText(enemy.enemyVisuals, info, killed);

            if (killed)
            {
                EnemyKilled(enemy, info);
            }
            else
            {
                if (enemy.id == EnemyId.GoldGoblin)
                {
                    SpawnCoin(enemy.position, GetEnemyReward() * (int)(enemy.properties as GoldGoblinProperties).coinPercentageDrop / 100);
                }
            }
        }
        else
        {
            Singleton<GlobalManager>.Instance.NoMoreTaps(enemy);
        }
    }
    #endregion

    /// <summary>
    /// A single enemy reaching the end fails the whole wave.
    /// </summary>
    public void OnEnemyReachedEnd(EnemyData enemy)
    {
        enemies.Remove(enemy);
        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            enemy.enemyVisuals.GetComponent<EnemyController>().Kill();
        }
        WaveFailed();
    }

    /// <summary>
    /// Only visuals change here: a reduced spare-change coin and the enemy's return to its pool.
    /// WaveCompleted clears the list afterwards, since removing during ForEach would throw.
    /// </summary>
    void EnemyKilledOnWaveComplete(EnemyData enemy)
    {
        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            SpawnExplosion(enemy, true);
            enemy.enemyVisuals.GetComponent<EnemyController>().Kill();
        }
    }

    void EnemyStunned(EnemyData enemy, float duration)
    {
        enemy.Stun(duration);
    }

    /// <summary>
    /// When rendering, the reward is carried by the coin spawned in SpawnExplosion. Without
    /// rendering it is worked out here and added directly. The MoreCreepCoins booster adds reward
    /// times its value, so a value of 1 doubles it; when rendering, SpawnCoin instead makes that
    /// many extra coins.
    /// </summary>
    void EnemyKilled(EnemyData enemy, DamageInfo info)
    {
        // A splash or pierce hit goes on past the kill that completed the wave; the enemies that cleared are not killed again.
        if (!enemies.Remove(enemy))
            return;
        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            SpawnExplosion(enemy);
        }
        else
        {
            BigInteger reward = GetEnemyReward();
            if(bonusManager.HasActiveBonus(LevelBonusId.SnailiensCoinDrop) && enemy.id == EnemyId.Snailien)
            {
                reward = reward * (Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.SnailiensCoinDrop).value + 100) /100;
            }
            if (Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.MoreCreepCoins))
            {
                reward += reward * Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.MoreCreepCoins);
            }
            AddCoins(reward);
        }

        if(enemy.id == EnemyId.Ufo)
        {            
            // A Ufo leaves one Snailien at its position, on its path and with its boss flag; the
            // Ufo itself does not count toward numKilled.
            SpawnEnemy(EnemyId.Snailien, enemy.isBoss, enemy.position, enemy.startPosition, enemy.waypoints, enemy.targetWaypointIndex, true);
        }
        else if(enemy.id == EnemyId.Trojan)
        {
            var minSnailiens = (enemyCollection.GetPrefab(EnemyId.Trojan).GetComponent<EnemyController>().properties as TrojanProperties).numMinSnailiens;
            var maxSnailiens = (enemyCollection.GetPrefab(EnemyId.Trojan).GetComponent<EnemyController>().properties as TrojanProperties).numMaxSnailiens;
            // The integer Random.Range excludes its maximum, hence +1: a min of 2 and max of 4
            // give 2 to 4 Snailiens, each placed slightly back along x.
            int numSnailiens = UnityEngine.Random.Range(minSnailiens, maxSnailiens + 1);
            for (int i = 0; i < numSnailiens; i++)
            {
                SpawnEnemy(EnemyId.Snailien, enemy.isBoss, enemy.position + new Vector2(UnityEngine.Random.Range(-0.5f, 0f), UnityEngine.Random.Range(-0.2f, 0.2f)), enemy.startPosition, enemy.waypoints, enemy.targetWaypointIndex, true);
            }

            if(enemy.isBoss)
            {
                // In a boss wave only boss kills count, and these Snailiens inherit the boss flag,
                // so the wave ends once all of them die.
                _waveData.killsRequired = numSnailiens;
            }
        }
        else
        {
            // Normal waves count every kill, and boss waves count only bosses, though every kill
            // is still recorded in GameStats.
            if (_waveData.type == WaveRule.WaveType.Normal)
            {
                _waveStats.numKilled++;
                Singleton<GameStats>.Instance.AddKill(enemy.id);
            }
            else
            if (_waveData.type == WaveRule.WaveType.Boss)
            {
                if (enemy.isBoss)
                {
                    _waveStats.numKilled++;
                }
                Singleton<GameStats>.Instance.AddKill(enemy.id);
            }
        }

        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            enemy.enemyVisuals.GetComponent<EnemyController>().Kill();
        }
        // When completion triggers, the OnEnemyKilled listeners and quests below already see the
        // next wave number and the cleared list.
        if (_waveData.killsRequired <= _waveStats.numKilled)
        {
            WaveCompleted();
        }

        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            GetLevelController().SetNumKillsLeft(_waveData.killsRequired - _waveStats.numKilled);
        }
        OnEnemyKilled.Invoke(enemy, this);
        questManager.OnEnemyKilled(enemy, info);
    }

    /// <summary>
    /// Rendering builds GameObjects for the current state. Any other state writes the save to
    /// PlayerPrefs and resets the game speed.
    /// </summary>
    void OnRenderingStateChanged(SimulatorRenderingState newState)
    {
        if (newState == SimulatorRenderingState.Rendering)
        {
            CreateVisuals();
        }
        else
        {
            DestroyVisuals();
            _gameplaySpeed = gameplayData.gameSpeed;
        }
    }

    public List<TowerSlot> GetTowerSlots()
    {
        return GetLevelController().towerSlots;
    }

    /// <summary>
    /// Every tower must have towerVisuals, so this holds only while rendering.
    /// </summary>
    public List<TowerController> GetTowerControllers()
    {
        List<TowerController> items = new List<TowerController>();
        for (int i = 0; i < towers.Count; i++)
        {
            items.Add(towers[i].towerVisuals.GetComponent<TowerController>());
        }
        return items;
    }

    /// <summary>
    /// A linear scan that returns null for an empty slot.
    /// </summary>
    public TowerData GetTowerForSlot(TowerSlot slot)
    {
        for (int i = 0; i < towers.Count; i++)
        {
            if (towers[i].slot == slot.id)
            {
                return towers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Shows every free-slot graphic, then hides those of occupied slots, matching the markers to
    /// the towers list.
    /// </summary>
    public void UpdateVisuals()
    {
        if (_renderingState != SimulatorRenderingState.Rendering)
            return;

        GetLevelController().ShowTowerFreeGfx();
        for (int i = 0; i < towers.Count; i++)
        {
            GetLevelController().GetSlotForId(towers[i].slot).GetComponent<TowerSlot>().GetFreeGraphics().SetActive(false);
        }
    }



    /// <summary>
    /// Runs from the renderingState setter before the state field changes, so nothing here checks
    /// it. Enemies and projectiles come from pools, while towers are instantiated.
    /// </summary>
    void CreateVisuals()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            GameObject prefab = enemyCollection.GetPrefab(enemies[i]);
            if (prefab != null)
            {
                ObjectPool pool = PoolManager.GetPool(prefab);
                GameObject enemyUI = pool.GetObject();
                enemyUI.GetComponent<EnemyController>().Init(enemies[i], GetLevelController().enemiesContainer, pool);
                enemies[i].enemyVisuals = enemyUI;
                enemies[i].UpdateOrientation();
            }
        }

        GetLevelController().ShowTowerFreeGfx();
        for (int i = 0; i < towers.Count; i++)
        {
            GameObject prefab = towerCollection.GetPrefab(towers[i]);
            if (prefab != null)
            {
                towers[i].towerVisuals = GameObject.Instantiate(prefab);
                towers[i].towerVisuals.transform.SetParent(GetLevelController().GetSlotForId(towers[i].slot), false);
                GetLevelController().GetSlotForId(towers[i].slot).GetComponent<TowerSlot>().GetFreeGraphics().SetActive(false);
            }
        }

        for (int i = 0; i < projectiles.Count; i++)
        {
            GameObject prefab = projectileCollection.GetPrefab(projectiles[i]);
            if (prefab != null)
            {
                ObjectPool pool = PoolManager.GetPool(prefab);
                GameObject projectileUI = pool.GetObject();
                projectileUI.GetComponent<ProjectileController>().Init(projectiles[i].position, GetLevelController().enemiesContainer, pool);
                projectiles[i].projectileVisuals = projectileUI;
            }
        }
        SetNumKillsLeft();
    }

    #region Render Texture
    /// <summary>
    /// Renders Camera.main into a temporary target with a 32-bit depth buffer and writes it as a
    /// PNG under Application.dataPath. ReadPixels reads from RenderTexture.active, so that is set
    /// first. Both targets are reset before the temporary objects are destroyed.
    /// </summary>
    public void RenderTexture()
    {
        var texture = new RenderTexture(Camera.main.pixelWidth, Camera.main.pixelHeight, 32);

        if (texture != null)
        {
            Camera.main.targetTexture = texture;
            Camera.main.Render();

            UnityEngine.RenderTexture.active = texture;
            Texture2D image = new Texture2D(Camera.main.pixelWidth, Camera.main.pixelHeight);
            image.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
            image.Apply();
            System.IO.File.WriteAllBytes(Application.dataPath + "/picture5886.png", image.EncodeToPNG());
            UnityEngine.RenderTexture.active = null;
            Camera.main.targetTexture = null;
            Destroy(texture);
            Destroy(image);
        }
    }
    #endregion

    public void CollectCoins()
    {
        // The false argument leaves out inactive coins, so only coins in play are returned to
        // their pools.
        var coins = GetLevelController().enemiesContainer.GetComponentsInChildren<CoinController>(false);
        foreach (var item in coins)
        {
            item.ReturnToPool();
        }
    }

    void DestroyVisuals()
    {
        // The save is keyed by levelId followed by "save".
        PlayerPrefs.SetString(levelData.levelId + "save", GetCurrentSaveData().GetJson().ToString());
    }

    /// <summary>
    /// Runs once. The first idle collection is set one interval from now, then the current wave
    /// starts.
    /// </summary>
    public void FirstStart()
    {
        if (levelSaveData.started)
            return;

        levelSaveData.started = true;
        levelSaveData.idleIncomeCollectTimestamp = System.DateTime.Now.AddSeconds(GetSecondsToCollect()).ToString("o");

        StartWave(CurrentWave);
    }

    /// <summary>
    /// Ignored before FirstStart. Enemies are cleared but projectiles already in flight are kept.
    /// numFails is reset, so RestartWave also resets the fail count. The wave reward is enemyReward
    /// times waveCompleteMultiplier: 50 times 10 gives 500.
    /// </summary>
    public void StartWave(int number)
    {
        if(!levelSaveData.started)
            return;

        tapDamage.Reset();
        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                enemies[i].enemyVisuals.GetComponent<EnemyController>().Kill();
            }
        }
        enemies.Clear();

        _simulatorState = SimulatorState.WavePlaying;

        CurrentWave = number;

        GenerateWaveData();


        _waveStats.numKilled = 0;
        _waveStats.bossSpawned = false;
        _waveStats.reward = GetEnemyReward() * Singleton<GlobalManager>.Instance.settings.waveCompleteMultiplier;
        _waveStats.numFails = 0;

        for (int i = 0; i < spawners.Count; i++)
        {
            spawners[i].Init(_waveData);
        }

        SetNumKillsLeft();

        OnWaveStarted.Invoke(this);
    }

    public void SetNumKillsLeft()
    {
        if (GetLevelController() != null)
            GetLevelController().SetNumKillsLeft(_waveData.killsRequired - _waveStats.numKilled);
    }

    /// <summary>
    /// Rules repeat in a cycle: with 5 rules, wave 7 uses index 6 % 5 = 1. CurrentWave must be at
    /// least 1, because C# % keeps the sign and wave 0 would give -1. The integer Random.Range
    /// excludes its maximum, so min 10 and max 15 give 10 to 14 kills.
    /// </summary>
    void GenerateWaveData()
    {
        int rule = (CurrentWave - 1) % wavesData.waveRules.Count;
        Wave newWave = new Wave();
        newWave.waveNumber = CurrentWave;
        newWave.ruleNumber = rule;
        newWave.type = wavesData.waveRules[rule].waveType;
        newWave.killsRequired = UnityEngine.Random.Range(wavesData.waveRules[rule].minEnemies, wavesData.waveRules[rule].maxEnemies);
        newWave.rules = wavesData.waveRules;
        _waveData = newWave;
    }
    

    /// <summary>
    /// Steps up by one and wraps back to the base speed: base 1 with max 3 cycles 1, 2, 3, 1.
    /// </summary>
    public float IncreaseGameplaySpeed()
    {
        _gameplaySpeed++;
        if (_gameplaySpeed > gameplayData.maxGameSpeed)
        {
            _gameplaySpeed = gameplayData.gameSpeed;
        }
        return _gameplaySpeed;
    }

    /// <summary>
    /// The boss notice comes first, while the wave type is still the boss wave. Leftover enemies
    /// give only spare change and are cleared. CurrentWave rises before GetNextHitpoints so growth
    /// uses the new wave number, and listeners and the bonus check see that number too.
    /// </summary>
    public void WaveCompleted()
    {       
        if(_waveData.type == WaveRule.WaveType.Boss)
        {
            Singleton<GlobalManager>.Instance.BossKilled(this);
        }

        enemies.ForEach(e => EnemyKilledOnWaveComplete(e));
        enemies.Clear();

        _simulatorState = SimulatorState.WaveCompleted;

        CurrentWave++;

        levelSaveData.hitPoints = ProgressionHelper.GetNextHitpoints(levelSaveData.hitPoints, CurrentWave, gameplayData.baseHitpoints, gameplayData.enemyHpConstant1, gameplayData.enemyHpConstant2);
        levelSaveData.enemyReward = ProgressionHelper.GetNextEnemyReward(levelSaveData.enemyReward, Singleton<GlobalManager>.Instance.settings.enemyRewardMultiplier);

        levelSaveData.idleIncome = ProgressionHelper.GetNextIdleIncome(levelSaveData.idleIncome, Singleton<GlobalManager>.Instance.settings.idleIncomeUpdatePercentage);

        OnWaveCompleted.Invoke(this);
        questManager.OnWaveComplete();
        bonusManager.CheckAndActivateBonus(CurrentWave);
    }

    /// <summary>
    /// The bonus adds its value as a percent: income 200 with a value of 50 gives 300.
    /// </summary>
    public BigInteger GetIdleIncome()
    {
        int bonusPercentage = 100;

        if(bonusManager.HasActiveBonus(LevelBonusId.IdleIncome))
        {
            bonusPercentage += Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.IdleIncome).value;
        }

        return levelSaveData.idleIncome * bonusPercentage / 100;
    }

    public void RestartWave()
    {
        StartWave(CurrentWave);
    }

    /// <summary>
    /// Stopping here halts the simulation until ContinueAfterFail or a restart. The increment
    /// through the property compiles only because WaveStats is a reference type.
    /// </summary>
    void WaveFailed()
    {
        _simulatorState = SimulatorState.WaveFailed;
        this.WaveStats.numFails++;
        OnWaveFailed.Invoke(this);
    }

    /// <summary>
    /// Play resumes on the same wave with its kill count unchanged; the enemy that reached the end
    /// stays removed.
    /// </summary>
    public void ContinueAfterFail()
    {
        _simulatorState = SimulatorState.WavePlaying;
    }


    /// <summary>
    /// Used for summoned enemies, which keep their parent's position and path progress. Health
    /// comes from the current Hitpoints, without the bonus reductions applied in UpdateSpawners. It
    /// does nothing if the prefab is missing.
    /// </summary>
    void SpawnEnemy(EnemyId id, bool isBoss, Vector2 pos, Vector2 startPosition, List<WaypointData> waypoints, int targetWaypoint, bool summon = false)
    {
        GameObject prefab = enemyCollection.GetPrefab(id);
        if (prefab != null)
        {
            EnemyData spawnData = new EnemyData(prefab.GetComponent<EnemyController>().properties);
            spawnData.isBoss = isBoss;
            spawnData.id = id;
            spawnData.position = pos;
            spawnData.startPosition = startPosition;
            spawnData.waypoints = waypoints;
            spawnData.targetWaypointIndex = targetWaypoint;
            spawnData.tapped = false;
            spawnData.summoned = summon;

            spawnData.properties = prefab.GetComponent<EnemyController>().properties;
            spawnData.SetHitpoints(Hitpoints * (int)spawnData.properties.hpPercentage / 100, gameplayData.bossHpMultiplier);
            if (_renderingState == SimulatorRenderingState.Rendering)
            {
                ObjectPool pool = PoolManager.GetPool(prefab);
                GameObject enemyUI = pool.GetObject();
                enemyUI.GetComponent<EnemyController>().Init(spawnData, GetLevelController().transform, pool);
                enemyUI.GetComponent<EnemyController>().id = spawnData.id;
                spawnData.enemyVisuals = enemyUI;
                spawnData.UpdateOrientation();
                enemyUI.transform.parent = GetLevelController().GetComponent<LevelController>().enemiesContainer;
            }
            enemies.Add(spawnData);
            OnEnemySpawned.Invoke(spawnData);
        }
    }

    void SpawnStunText(Vector3 position, string text, float duration)
    {
        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            ObjectPool pool = PoolManager.GetPool(visualsCollection.stunPrefab);
            GameObject stunTextGO = pool.GetObject();
            stunTextGO.transform.position = position;
            stunTextGO.GetComponent<StunTextController>().Init(pool, text, duration);
        }
    }

    void SpawnText(Vector3 position, string text)
    {
        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            ObjectPool pool = PoolManager.GetPool(visualsCollection.mapTextPrefab);
            GameObject textGO = pool.GetObject();
            // Map text is pushed to a fixed depth so it draws in front of the map.
            position.z = DepthConstants.mapTextZ;
            textGO.transform.position = position;
            textGO.GetComponent<MapTextController>().Init(pool, text);
        }
    }

    public void SpawnCoinText(Vector3 position, string text)
    {
        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            ObjectPool pool = PoolManager.GetPool(visualsCollection.coinTextPrefab);
            GameObject textGO = pool.GetObject();
            position.z = 10;
            textGO.transform.position = position;
            textGO.GetComponent<MapTextController>().Init(pool, text);
        }
    }

    /// <summary>
    /// A tap produces only an occasional creep speech line, and only when the enemy has none
    /// showing, the tap was not a cold-finger tap or a kill, and the roll is below enemyTextChance.
    /// The line is parented to the enemy so it follows it. Other hits show numbers from a limited
    /// pool at a fixed position with z -10.
    /// </summary>
    void SpawnDamageText(GameObject parent, DamageInfo info, bool killed = false)
    {
        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            ObjectPool pool;

            if (info.source == DamageInfo.DamageSource.Tap)
            {
                int desire = UnityEngine.Random.Range(0, 100);
                if (parent.GetComponentsInChildren<CreepTextController>().Length == 0 && !info.coldFinger && desire < Singleton<GlobalManager>.Instance.settings.enemyTextChance && !killed)
                {
                    pool = PoolManager.GetPool(visualsCollection.creepTextPrefabs[UnityEngine.Random.Range(0, visualsCollection.creepTextPrefabs.Count)]);

                    GameObject damageText = pool.GetObject();
                    damageText.GetComponent<CreepTextController>().Init(pool);
                    damageText.transform.position = new Vector3(parent.transform.position.x, parent.transform.position.y, 0);
                    damageText.transform.parent = parent.transform;
                    questManager.OnEnemyText();
                }
            }
            else
            {
                pool = PoolManager.GetLimitedPool(visualsCollection.damageTextPrefabs[UnityEngine.Random.Range(0, visualsCollection.damageTextPrefabs.Count)]);

                GameObject damageText = pool.GetObject();
                damageText.GetComponent<DamageTextController>().Init(pool, info);
                damageText.transform.position = new Vector3(parent.transform.position.x, parent.transform.position.y, -10);
            }
        }
    }

    /// <summary>
    /// Spare change divides the reward by the setting: reward 500 with a setting of 10 gives 50.
    /// The Snailien bonus is then applied as a percent.
    /// </summary>
    void SpawnExplosion(EnemyData enemy, bool spareChange = false)
    {
        if (_renderingState == SimulatorRenderingState.Rendering)
        {
            ObjectPool pool = PoolManager.GetPool(visualsCollection.explosionPrefab);
            GameObject explosion = pool.GetObject();
            explosion.transform.position = enemy.position;
            explosion.GetComponent<EnemyDeathController>().pool = pool;
            explosion.GetComponent<EnemyDeathController>().Restart();
            BigInteger reward = GetEnemyReward();
            if(spareChange)
            {
                reward = reward / Singleton<GlobalManager>.Instance.settings.spareChangePercentage;
            }
            if (bonusManager.HasActiveBonus(LevelBonusId.SnailiensCoinDrop) && enemy.id == EnemyId.Snailien)
            {
                reward = reward * (Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.SnailiensCoinDrop).value + 100) / 100;
            }

            SpawnCoin(enemy.position, reward, spareChange, true);
        }      
    }

    /// <summary>
    /// Unlike the text spawners this does not check renderingState, so it needs a LevelController
    /// in the scene. With the booster, each extra coin carries the full reward and sits 0.2 further
    /// left: a value of 2 adds coins at x-0.2 and x-0.4. The recursive call passes false so extra
    /// coins make no more copies.
    /// </summary>
    void SpawnCoin(Vector3 position, BigInteger reward, bool spareChange = false, bool spawnDouble = true)
    {       
        ObjectPool pool = PoolManager.GetPool(visualsCollection.coinPrefab);
        GameObject coinGO = pool.GetObject();
        coinGO.transform.position = position;
        coinGO.transform.SetParent(GetLevelController().enemiesContainer.transform);
        coinGO.GetComponent<CoinController>().Init(pool, Singleton<GlobalManager>.Instance.gameplayUI.coinsImage, reward, false, spareChange);

        if(spawnDouble && Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.MoreCreepCoins))
        {
            for (int i = 0; i < Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.MoreCreepCoins); i++)
            {
                SpawnCoin(position - new Vector3((i + 1) * 0.2f, 0f, 0f), reward, spareChange, false);
            }
        }
    }

    void SpawnRuby(Vector3 position)
    {
        ObjectPool pool = PoolManager.GetPool(visualsCollection.rubyPrefab);
        GameObject rubyGO = pool.GetObject();
        rubyGO.transform.position = position;
        rubyGO.transform.SetParent(GetLevelController().enemiesContainer.transform);
        // Each ruby is worth 1, and the true flag marks it as a ruby rather than a coin.
        rubyGO.GetComponent<CoinController>().Init(pool, Singleton<GlobalManager>.Instance.gameplayUI.rubiesImage, 1, true, false);
    }

    /// <summary>
    /// Sends the enemy back along the path it has already covered. It hides the enemy, picks a
    /// segment from 0 to targetWaypointIndex and chooses a random point on it. With
    /// targetWaypointIndex 2: segment 0 runs from the start to waypoint 0, segment 1 from waypoint
    /// 0 to waypoint 1, and segment 2 from waypoint 1 to the current position.
    /// </summary>
    void Teleport(EnemyData enemy)
    {
        enemy.enemyVisuals.SetActive(false);

        ObjectPool pool = PoolManager.GetPool(visualsCollection.teleportPrefab);
        GameObject go = pool.GetObject();
        go.transform.position = enemy.position;
        go.transform.SetParent(GetLevelController().enemiesContainer.transform);
        int segment = UnityEngine.Random.Range(0, enemy.targetWaypointIndex + 1);

        Vector3 endpos;

        Vector3 p1, p2;
        if (enemy.targetWaypointIndex == 0)
        {
            segment = 0;
            p1 = enemy.startPosition;
            p2 = enemy.position;
        }
        else
        {
            if (segment == enemy.targetWaypointIndex)
            {
                p1 = enemy.waypoints[segment - 1].position;
                p2 = enemy.position;
            }
            else
            {
                if (segment == 0)
                {
                    p1 = enemy.startPosition;
                }
                else
                {
                    p1 = enemy.waypoints[segment-1].position;
                }
                p2 = enemy.waypoints[segment].position;
            }
        }
        endpos = Vector2.MoveTowards(p1, p2, UnityEngine.Random.Range(0f, Vector2.Distance(p1, p2)));

        go.GetComponent<TeleportController>().Init(pool, endpos, segment, enemy);
    }

    void Knockback(EnemyData enemy)
    {
        enemy.KnockBack(0.2f);
    }

    /// <summary>
    /// Level -1 means no upgrade; otherwise the multiplier is added as a percent: reward 40 with 25
    /// gives 50.
    /// </summary>
    public BigInteger GetEnemyReward()
    {
        long bonusPercentage = 100;

        if (Singleton<UpgradesManager>.Instance.enemyRewardLevel > -1)
        {
            bonusPercentage += Singleton<UpgradesManager>.Instance.GetEnemyRewardMultiplier();
            return levelSaveData.enemyReward * bonusPercentage / 100;
        }

        return levelSaveData.enemyReward;
    }
}
