// The game's data assets (what Unity's .asset and prefab files would hold), built in code.
using System;
using System.Collections.Generic;
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds every asset the game reads at start-up: the progression tree, global settings, upgrade
/// tiers, shop JSON, avatar and theme collections, pack sprites and UI prefabs. Build fills all of
/// them.
/// </summary>
public class GameAssets
{
    public GameProgression progression;
    public GlobalSettings settings;
    public UpgradesData upgradesData;
    public TextAsset localShop;
    public TowerAvatarCollection towerAvatars;
    public MapThemesCollection themes;
    public List<Sprite> packSprites;
    public GameObject iapPackPrefab;
    public GameObject coinPackPrefab;
    public GameObject towerButtonPrefab;
    public GameObject freeSlotPrefab;
    public GameObject selectSlotPrefab;

    /// <summary>
    /// Shop catalogue as JSON. The ruby packs carry a purchase-id and a spriteId, and the second
    /// also has a one-time variant with its own id, quantity and description. The coin packs carry
    /// a price and a coinsImageId instead.
    /// </summary>
    const string ShopJson = @"{
  ""rubies"": [
    { ""quantity"": 100, ""purchase-id"": ""rubies_100"", ""description"": ""A handful of rubies"", ""spriteId"": 0 },
    { ""quantity"": 550, ""purchase-id"": ""rubies_550"", ""description"": ""A bag of rubies"", ""spriteId"": 1,
      ""one-time-quantity"": 1100, ""one-time-purchase-id"": ""rubies_550_once"", ""one-time-description"": ""Double rubies, once only"" }
  ],
  ""coins"": [
    { ""quantity"": 10, ""description"": ""A pile of coins"", ""coinsImageId"": 0, ""price"": 10 },
    { ""quantity"": 50, ""description"": ""A sack of coins"", ""coinsImageId"": 1, ""price"": 40 },
    { ""quantity"": 200, ""description"": ""A chest of coins"", ""coinsImageId"": 2, ""price"": 120 }
  ]
}";

    /// <summary>
    /// Returns the new GameAssets at once. Its fields are filled only when Player.BuildAssets
    /// invokes the callback.
    /// </summary>
    public static GameAssets Build()
    {
        GameAssets assets = new GameAssets();
        Player.BuildAssets(() =>
        {
            assets.BuildAll();
            // Registering must follow BuildAll, because the slot prefab fields are null until it
            // has run.
            Resources.Register("freeSlot", assets.freeSlotPrefab);
            Resources.Register("selectSlot", assets.selectSlotPrefab);
        });
        return assets;
    }

    /// <summary>
    /// Builds the assets from the bottom up. Projectile and tower properties come before the
    /// collections that hold them, enemies and levels before the world, and the world before the
    /// progression that lists it.
    /// </summary>
    void BuildAll()
    {
        // Projectiles, towers, enemies.
        ProjectileProperties bullet = Make<ProjectileProperties>(p => { p.id = ProjectileId.Default; p.speed = 8; });
        // splashRadius goes with splashDamage. The missile and the seeker are the only projectiles
        // given an acceleration, and only the seeker has a distanceMultiplier.
        ProjectileProperties shell = Make<ProjectileProperties>(p => { p.id = ProjectileId.Cannon; p.speed = 6; p.splashDamage = true; p.splashRadius = 1; });
        ProjectileProperties missile = Make<ProjectileProperties>(p => { p.id = ProjectileId.TinyTracker; p.speed = 4; p.acceleration = 0.2f; });
        ProjectileProperties ice = Make<ProjectileProperties>(p => { p.id = ProjectileId.Frost; p.speed = 6; p.frostDamage = true; p.frostDuration = 2; p.frostSpeedModifier = 0.5f; });
        ProjectileProperties seeker = Make<ProjectileProperties>(p => { p.id = ProjectileId.Tracker; p.speed = 2; p.acceleration = 0.1f; p.distanceMultiplier = 0.5f; });

        // A bitwise flags value. Towers given it can target both ground and air enemies, while
        // Tank and Frost get Ground alone.
        EnemyMovementClass both = EnemyMovementClass.Ground | EnemyMovementClass.Air;
        // After the name and description, the TowerProps arguments are range, fireRate, base
        // damage, targetable movement and damage type. Micro has range 3, fireRate 0.5 and damage
        // 1.
        TowerProperties micro = TowerProps<TowerProperties>("Micro Turret", "Quick little shots at anything.", 3, 0.5f, 1, both, Immunity.Physical);
        TowerProperties tank = TowerProps<TowerProperties>("Tank Turret", "Slow shells that splash on the ground.", 3, 1.5f, 4, EnemyMovementClass.Ground, Immunity.Physical);
        // With a base fireRate of 1, the scale factor in BBGunTowerData.Fire equals its current
        // fireRate. That gives 1, then 0.9, 0.8 and onward, reaching the 0.2 floor after eight
        // shots at one target.
        BBGunProperties bb = TowerProps<BBGunProperties>("BB Gun", "Spins up while it keeps its target.", 2.5f, 1, 1, both, Immunity.Physical);
        bb.startFireRate = 1;
        bb.fireRateIncrease = 0.1f;
        bb.minFireRate = 0.2f;
        TowerProperties laser = TowerProps<TowerProperties>("Laser Tower", "A magic beam that hits at once.", 3.5f, 1, 3, both, Immunity.Magical);
        TowerProperties tiny = TowerProps<TowerProperties>("Tiny Tracker", "Homing missiles at the front or back.", 4, 2, 3, both, Immunity.Physical);
        // Tiny Tracker is the only tower with a limited targeting list, FirstCreep or LastCreep.
        // Every other tower keeps the empty list that TowerProps gives it.
        tiny.limitedTargetingMode = true;
        tiny.allowedTargetingMode = new List<TargetingMode> { TargetingMode.FirstCreep, TargetingMode.LastCreep };
        TowerProperties frost = TowerProps<TowerProperties>("Frost Tower", "Icy shots that slow what they hit.", 3, 1, 1, EnemyMovementClass.Ground, Immunity.Magical);
        TowerProperties tracker = TowerProps<TowerProperties>("Tracker Tower", "Seekers that hit harder the farther they fly.", 4, 1.5f, 2, both, Immunity.Physical);

        // The bullet projectile is shared by Micro, BB Gun and Laser. Each other tower has its own
        // projectile.
        TowerCollection towers = Make<TowerCollection>(c => c.towerPrefabs = new List<GameObject>
        {
            Tower(TowerId.MicroTurret, micro, bullet),
            Tower(TowerId.TankTurret, tank, shell),
            Tower(TowerId.BBGunTower, bb, bullet),
            Tower(TowerId.LaserTower, laser, bullet),
            Tower(TowerId.TinyTracker, tiny, missile),
            Tower(TowerId.FrostTower, frost, ice),
            Tower(TowerId.TrackerTower, tracker, seeker),
        });
        // One projectile prefab for each ProjectileId used above, five in all.
        ProjectileCollection projectiles = Make<ProjectileCollection>(c => c.projectilePrefabs = new List<GameObject>
        {
            Projectile(ProjectileId.Default), Projectile(ProjectileId.Cannon), Projectile(ProjectileId.TinyTracker),
            Projectile(ProjectileId.Frost), Projectile(ProjectileId.Tracker),
        });
        // Base prices are decimal strings. Micro at 500 is the cheapest and Laser at 2500 the
        // dearest.
        PricingData prices = Make<PricingData>(p => p.towerPrices = new List<TowerBasePrice>
        {
            new TowerBasePrice { id = TowerId.MicroTurret, priceValue = "500" },
            new TowerBasePrice { id = TowerId.TankTurret, priceValue = "1000" },
            new TowerBasePrice { id = TowerId.BBGunTower, priceValue = "1500" },
            new TowerBasePrice { id = TowerId.LaserTower, priceValue = "2500" },
            new TowerBasePrice { id = TowerId.TinyTracker, priceValue = "2000" },
            new TowerBasePrice { id = TowerId.FrostTower, priceValue = "1200" },
            new TowerBasePrice { id = TowerId.TrackerTower, priceValue = "1800" },
        });

        // EnemyProps takes the name, speed, movement and hpPercentage, then an optional callback
        // for subtype fields. The Vampire's callback overrides the Immunity.None that EnemyProps
        // sets, because the callback runs last.
        EnemyCollection enemies = Make<EnemyCollection>(c => c.enemyPrefabs = new List<GameObject>
        {
            Enemy<EnemyController>(EnemyId.Snailien, EnemyProps<EnemyProperties>("Snailien", 1, EnemyMovementClass.Ground, 100)),
            Enemy<EnemyController>(EnemyId.Shroomy, EnemyProps<EnemyProperties>("Shroomy", 0.7f, EnemyMovementClass.Ground, 200)),
            Enemy<EnemyController>(EnemyId.Ufo, EnemyProps<EnemyProperties>("Ufo", 1.2f, EnemyMovementClass.Air, 80)),
            Enemy<EnemyController>(EnemyId.GoldGoblin, EnemyProps<GoldGoblinProperties>("Gold Goblin", 1.5f, EnemyMovementClass.Ground, 100, p => p.coinPercentageDrop = 10)),
            Enemy<EnemyController>(EnemyId.Trojan, EnemyProps<TrojanProperties>("Trojan", 0.6f, EnemyMovementClass.Ground, 300, p => { p.numMinSnailiens = 1; p.numMaxSnailiens = 3; })),
            Guardian(EnemyProps<GuardianProperties>("Guardian", 0.8f, EnemyMovementClass.Ground, 150, p => { p.shieldHpPercentageOfGuardianHitpoints = 100; p.noShieldSpeed = 1.2f; })),
            Enemy<EnemyController>(EnemyId.Vampire, EnemyProps<VampireProperties>("Vampire", 0.9f, EnemyMovementClass.Ground, 150, p => { p.immunity = Immunity.Magical; p.hpRegenPercentPerSec = 5; p.regenDelay = 0.3f; })),
            Enemy<EnemyController>(EnemyId.Centurion, EnemyProps<CenturionProperties>("Centurion", 1.2f, EnemyMovementClass.Ground, 200, p => { p.minSpeed = 0.4f; p.speedDecreasePerDamageTaken = 0.05f; })),
            LichKing(EnemyProps<LichKingProperties>("Lich King", 0.7f, EnemyMovementClass.Ground, 250, p => { p.numRevives = 2; p.reviveHpPercentage = 50; p.reviveTimer = 2; })),
        });

        // Levels: level 1 is open from the start, level 2 needs one crown (a boss kill).
        SpawnRules rules1 = Rules((EnemyId.Snailien, 4, 0), (EnemyId.Shroomy, 2, 2), (EnemyId.GoldGoblin, 1, 2), (EnemyId.Ufo, 1, 4), (EnemyId.Trojan, 1, 5));
        // The spawner position is also where Path starts comparing, so the first waypoint faces
        // the way the enemy walks out of the spawner.
        Vector2 spawn1 = new Vector2(-8, 0);
        // One spawner with a single path that lists no category, and three tower slots with ids 0
        // to 2.
        LevelData level1 = Level("w1l1", "level1", new List<SpawnerData>
        {
            Spawner(spawn1, rules1, Path(spawn1, null, new Vector2(-6, 0), new Vector2(0, 0), new Vector2(0, 4), new Vector2(6, 4))),
        }, Slot(0, -2, 1.5f), Slot(1, 2, 2), Slot(2, 1, 6));

        // Each tuple is an enemy id, a weight and a levelUnlock. For example, Snailien has weight
        // 3 and unlock 0, and LichKing has weight 1 and unlock 4.
        SpawnRules rules2 = Rules((EnemyId.Snailien, 3, 0), (EnemyId.Ufo, 1, 1), (EnemyId.Guardian, 1, 1), (EnemyId.Vampire, 1, 2), (EnemyId.Centurion, 1, 3), (EnemyId.LichKing, 1, 4));
        // A category holding only the Ufo. The second path from spawn2a is the only path in either
        // level with a non-empty allowedCategories list.
        EnemyCategory flying = Make<EnemyCategory>(c => c.enemies = new List<EnemyId> { EnemyId.Ufo });
        Vector2 spawn2a = new Vector2(-8, 2);
        Vector2 spawn2b = new Vector2(-8, 6);
        // Two spawners share rules2, and all three of their paths end at (7,-2). The level has
        // four slots.
        LevelData level2 = Level("w1l2", "level2", new List<SpawnerData>
        {
            Spawner(spawn2a, rules2,
                Path(spawn2a, null, new Vector2(-6, 2), new Vector2(0, 2), new Vector2(0, -2), new Vector2(7, -2)),
                Path(spawn2a, flying, new Vector2(-6, 2), new Vector2(7, -2))),
            Spawner(spawn2b, rules2, Path(spawn2b, null, new Vector2(-6, 6), new Vector2(4, 6), new Vector2(4, -2), new Vector2(7, -2))),
        }, Slot(0, -3, 4), Slot(1, 2, 0), Slot(2, 2, 4), Slot(3, 6, 0));

        // Each level entry pairs a LevelData with bossKillsRequired: 0 for level 1 and 1 for level
        // 2.
        WorldData world = Make<WorldData>(w =>
        {
            w.worldName = "World 1";
            w.levels = new List<Level> { new Level { level = level1, bossKillsRequired = 0 }, new Level { level = level2, bossKillsRequired = 1 } };
        });

        // The progression bundles the single world with the default gameplay, enemy, tower,
        // projectile, visuals, wave, pricing and tap data.
        progression = Make<GameProgression>(g =>
        {
            g.worlds = new List<WorldData> { world };
            g.defaultGameplayData = Make<GameplayData>(d => d.bossHpMultiplier = 5);
            g.defaultEnemyCollection = enemies;
            g.defaultTowerCollection = towers;
            g.defaultProjectileCollection = projectiles;
            g.defaultVisualsCollection = Visuals();
            // Three wave rules, each with minimum and maximum enemy counts and spawn times. Only
            // the third is of type Boss, with 1 to 2 enemies.
            g.defaultWaveData = Make<WaveData>(d => d.waveRules = new List<WaveRule>
            {
                new WaveRule { waveType = WaveRule.WaveType.Normal, minEnemies = 5, maxEnemies = 8, minSpawnTime = 1, maxSpawnTime = 2 },
                new WaveRule { waveType = WaveRule.WaveType.Normal, minEnemies = 6, maxEnemies = 9, minSpawnTime = 1, maxSpawnTime = 2 },
                new WaveRule { waveType = WaveRule.WaveType.Boss, minEnemies = 1, maxEnemies = 2, minSpawnTime = 1, maxSpawnTime = 2 },
            });
            g.defaultPricingData = prices;
            // Tap damage has capacity 10, timeToRefill 1 and tapsForBaseHpKill 5. The boss figure,
            // tapsForBossKill 25, is set separately in GlobalSettings.
            g.defaultTapDamageProperties = Make<TapDamageProperties>(t => { t.capacity = 10; t.timeToRefill = 1; t.tapsForBaseHpKill = 5; });
        });

        settings = Make<GlobalSettings>(s =>
        {
            // Quest arguments are the id, the levelUnlock and a text with {0} and {1} format
            // placeholders, then three requirement values. Only SquashCreep uses {1}.
            s.quests = Make<QuestCollection>(q => q.quests = new List<QuestTemplate>
            {
                Quest(QuestId.SquashCreeps, 0, "Squash {0} creeps", 5, 10, 20),
                Quest(QuestId.SquashCreep, 1, "Squash {0} {1}s", 3, 6, 12),
                Quest(QuestId.CollectCoins, 0, "Tap {0} coins", 5, 15, 30),
                Quest(QuestId.TapUndamagedCreeps, 1, "Tap {0} creeps before they get hurt", 5, 10, 20),
                Quest(QuestId.CompleteWaves, 2, "Complete {0} waves", 2, 4, 8),
                Quest(QuestId.UpgradeDifferentTowers, 2, "Upgrade {0} different towers", 1, 2, 3),
            });
            // Each bonus has one value that fills its description's {0}. For example, Tapacitor
            // with value 2 gives "+2 tapacitor charges".
            s.bonuses = Make<LevelBonusCollection>(b => b.bonuses = new List<LevelBonusTemplate>
            {
                Bonus(LevelBonusId.GroundTurret, 20, "Ground towers deal {0}% more damage"),
                Bonus(LevelBonusId.WaveReward, 50, "Waves pay {0}% more"),
                Bonus(LevelBonusId.IdleIncome, 50, "Idle income +{0}%"),
                Bonus(LevelBonusId.Tapacitor, 2, "+{0} tapacitor charges"),
                Bonus(LevelBonusId.CreepSpeed, 10, "Creeps walk {0}% slower"),
                Bonus(LevelBonusId.SnailiensCoinDrop, 25, "Snailiens drop {0}% more coins"),
                Bonus(LevelBonusId.SoldTowers, 100, "Sold towers pay back {0}% of their value"),
            });
            // The unlock waves and the buy prices are both three entries long.
            s.bonusWaveUnlock = new List<int> { 5, 10, 15 };
            s.bonusBuyPrices = new List<int> { 100, 200, 300 };
            s.tapsForBossKill = 25;
            s.enemyDamageTexts = new List<string> { "Ouch!", "Hey!", "Stop it!" };
            s.enemyTextChance = 20;
            // One value for each BoosterId, seven in all.
            s.boosterData = Make<BoosterData>(d => d.boosterValues = new List<BoosterValue>
            {
                new BoosterValue { id = BoosterId.MoreCrowns, value = 1 },
                new BoosterValue { id = BoosterId.MoreCreepCoins, value = 1 },
                new BoosterValue { id = BoosterId.MoreTowerDamage, value = 25 },
                new BoosterValue { id = BoosterId.MoreReward, value = 50 },
                new BoosterValue { id = BoosterId.DiscountPriceUpgrades, value = 20 },
                new BoosterValue { id = BoosterId.TowerFireRate, value = 20 },
                new BoosterValue { id = BoosterId.TapacitorRecharge, value = 100 },
            });
        });

        // Every upgrade track gets three tiers from Tiers, each costing Price(tier): 10, 40 and
        // 90. The effects grow linearly, for example a tower discount of 5, 10 and 15.
        upgradesData = Make<UpgradesData>(u =>
        {
            u.towerCost = Tiers(i => new UpgradeTowerCost { discount = 5 * (i + 1), price = Price(i) });
            u.towerCriticalChance = Tiers(i => new UpgradeTowerCriticalChance { chance = 5 * (i + 1), price = Price(i) });
            u.towerCriticalMultiplier = Tiers(i => new UpgradeTowerCriticalMultiplier { multiplier = 3 + i, price = Price(i) });
            u.enemyReward = Tiers(i => new UpgradeEnemyReward { increase = 10 * (i + 1), price = Price(i) });
            u.idleIncome = Tiers(i => new UpgradeIdleIncome { increase = 10 * (i + 1), price = Price(i) });
            u.idleCollectTime = Tiers(i => new UpgradeIdleCollectTime { seconds = 30 * (i + 1), price = Price(i) });
            u.tapInstakill = Tiers(i => new UpgradeTapInstakill { chance = 2 * (i + 1), price = Price(i) });
            u.tapStun = Tiers(i => new UpgradeTapStun { chance = 5 * (i + 1), price = Price(i) });
            u.tapColdFingers = Tiers(i => new UpgradeTapColdFingers { chance = 5 * (i + 1), price = Price(i) });
            u.tapTeleportation = Tiers(i => new UpgradeTapTeleportation { chance = 5 * (i + 1), price = Price(i) });
            u.tapKnockback = Tiers(i => new UpgradeTapKnockback { chance = 5 * (i + 1), price = Price(i) });
            u.tapThiefTouchRubies = Tiers(i => new UpgradeTapThiefTouch { chance = 2 * (i + 1), price = Price(i) });
            u.tapThiefTouchCoins = Tiers(i => new UpgradeTapThiefTouch { chance = 5 * (i + 1), price = Price(i) });
            // Pierce starts at 2 enemies and adds one per tier: 2, 3 and 4.
            u.tapPierce = Tiers(i => new UpgradeTapPierce { numEnemies = 2 + i, price = Price(i) });
        });

        // The shop JSON reaches the game wrapped in a TextAsset, as a file asset would.
        localShop = new TextAsset(ShopJson);
        towerAvatars = Make<TowerAvatarCollection>(c => c.avatars = new List<TowerAvatar>
        {
            new TowerAvatar { id = TowerId.MicroTurret, sprite = Blank() },
            new TowerAvatar { id = TowerId.TankTurret, sprite = Blank() },
            new TowerAvatar { id = TowerId.BBGunTower, sprite = Blank() },
            new TowerAvatar { id = TowerId.LaserTower, sprite = Blank() },
            new TowerAvatar { id = TowerId.TinyTracker, sprite = Blank() },
            new TowerAvatar { id = TowerId.FrostTower, sprite = Blank() },
            new TowerAvatar { id = TowerId.TrackerTower, sprite = Blank() },
        });
        // Only Forest and Snow exist, so GetTheme returns null for any other ThemeId.
        themes = Make<MapThemesCollection>(c => c.themes = new List<MapTheme>
        {
            new MapTheme { id = ThemeId.Forest, empty = Blank() },
            new MapTheme { id = ThemeId.Snow, empty = Blank() },
        });
        // Two pack sprites, as many as the distinct spriteId values in ShopJson.
        packSprites = new List<Sprite> { Blank(), Blank() };
        // The slot prefabs are root objects showing a blank sprite. Build registers them by name.
        freeSlotPrefab = Art(null, "freeSlot").gameObject;
        selectSlotPrefab = Art(null, "selectSlot").gameObject;
        // Must come after towerAvatars is assigned, because the tower button prefab takes that
        // collection.
        BuildUiPrefabs();
    }

    // The shop's pack buttons and the towers menu's tower button. Listeners added here are the prefab's
    // inspector wiring: Instantiate points them at the clone, as Unity's persistent calls.
    void BuildUiPrefabs()
    {
        // Each pack prefab has a UIButton beside its controller, and child objects that the
        // controller's fields point at.
        iapPackPrefab = new GameObject("IapPack");
        iapPackPrefab.AddComponent<UIButton>();
        IAPController iap = iapPackPrefab.AddComponent<IAPController>();
        iap.quantity = Child<TextMeshProUGUI>(iapPackPrefab, "quantity");
        iap.price = Child<Text>(iapPackPrefab, "price");
        // The legacy Text component needs a font to show the price. arialFont is a separate Font
        // instance.
        iap.price.font = new Font("Arial");
        iap.icon = Child<Image>(iapPackPrefab, "icon");
        iap.arialFont = new Font("Arial");

        coinPackPrefab = new GameObject("CoinPack");
        coinPackPrefab.AddComponent<UIButton>();
        CoinPackController coins = coinPackPrefab.AddComponent<CoinPackController>();
        coins.quantityText = Child<TextMeshProUGUI>(coinPackPrefab, "quantity");
        coins.priceText = Child<TextMeshProUGUI>(coinPackPrefab, "price");
        // Three coin images, one for each coinsImageId from 0 to 2 in ShopJson.
        coins.coinsObjects = new List<GameObject> { Child<Image>(coinPackPrefab, "coins0").gameObject, Child<Image>(coinPackPrefab, "coins1").gameObject, Child<Image>(coinPackPrefab, "coins2").gameObject };

        towerButtonPrefab = new GameObject("TowerButton");
        towerButtonPrefab.AddComponent<UIButton>();
        TowerButtonController button = towerButtonPrefab.AddComponent<TowerButtonController>();
        // The button reuses the avatar collection built in BuildAll rather than making its own.
        button.avatarCollection = towerAvatars;
        button.towerAvatar = Child<Image>(towerButtonPrefab, "avatar");
        towerButtonPrefab.GetComponent<UIButton>().OnClick.AddListener(button.TowerButtonSelected);
    }

    /// <summary>
    /// Builds the effect prefabs for the default visuals: explosion, coin, ruby, floating texts,
    /// stun and teleport.
    /// </summary>
    VisualsCollection Visuals()
    {
        GameObject explosion = new GameObject("Explosion");
        // The death controller's particles field points at a ParticleSystem on the same object.
        explosion.AddComponent<EnemyDeathController>().particles = explosion.AddComponent<ParticleSystem>();

        // Each floating text returns to its pool when its path tween ends (inspector wiring in Unity).
        GameObject damageText = new GameObject("DamageText");
        DamageTextController damage = damageText.AddComponent<DamageTextController>();
        damage.dmg = Child<TextMeshPro>(damageText, "text");
        damage.tweenAnim = damageText.AddComponent<DOTweenAnimation>();
        damage.tweenPath = damageText.AddComponent<DOTweenPath>();
        damage.tweenPath.onComplete.AddListener(damage.ReturnToPool);

        GameObject creepText = new GameObject("CreepText");
        CreepTextController creep = creepText.AddComponent<CreepTextController>();
        creep.txt = Child<TextMeshPro>(creepText, "text");
        creep.tweenAnim = creepText.AddComponent<DOTweenAnimation>();
        // Creep text animates both the root and its text child, each with its own
        // DOTweenAnimation.
        creep.tweenTextAnim = creep.txt.gameObject.AddComponent<DOTweenAnimation>();
        creep.tweenPath = creepText.AddComponent<DOTweenPath>();
        // Only the creep text path gets an explicit duration. The damage and stun paths keep the
        // DOTweenPath default.
        creep.tweenPath.duration = CreepTextController.defaultDuration;
        creep.tweenPath.onComplete.AddListener(creep.ReturnToPool);

        GameObject stunText = new GameObject("StunText");
        StunTextController stun = stunText.AddComponent<StunTextController>();
        stun.txt = Child<TextMeshPro>(stunText, "text");
        stun.tweenPath = stunText.AddComponent<DOTweenPath>();
        stun.tweenPath.onComplete.AddListener(stun.ReturnToPool);

        // Teleport carries an Animator, and TeleportClip calls TeleportController.Finished on its
        // own timer.
        GameObject teleport = new GameObject("Teleport");
        teleport.AddComponent<Animator>();
        teleport.AddComponent<TeleportController>();
        teleport.AddComponent<TeleportClip>();

        return Make<VisualsCollection>(v =>
        {
            v.explosionPrefab = explosion;
            v.coinPrefab = Coin("Coin");
            v.rubyPrefab = Coin("Ruby");
            // Coin text and map text are built the same way but are separate prefabs, so
            // PoolManager keeps a separate pool for each.
            v.coinTextPrefab = MapText("CoinText");
            v.mapTextPrefab = MapText("MapText");
            v.damageTextPrefabs = new List<GameObject> { damageText };
            v.creepTextPrefabs = new List<GameObject> { creepText };
            v.stunPrefab = stunText;
            v.teleportPrefab = teleport;
        });
    }

    /// <summary>
    /// Coin and ruby share one layout: a blank sprite, a 0.6 by 0.6 tap collider and a
    /// CoinController.
    /// </summary>
    static GameObject Coin(string name)
    {
        GameObject coin = Art(null, name).gameObject;
        coin.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        coin.AddComponent<CoinController>();
        return coin;
    }

    /// <summary>
    /// The TextMeshPro sits on a child named text, while MapTextController on the root moves the
    /// whole object.
    /// </summary>
    static GameObject MapText(string name)
    {
        GameObject text = new GameObject(name);
        text.AddComponent<MapTextController>().txt = Child<TextMeshPro>(text, "text");
        return text;
    }

    // An enemy: EnemyController on the root with the tap box, the sprite under enemyVisuals, a health bar and a boss crown.
    static GameObject Enemy<T>(EnemyId id, EnemyProperties properties) where T : EnemyController
    {
        // The root is named after the id. The type T lets Guardian and Lich King use their
        // controller subclasses with this same layout.
        GameObject enemy = new GameObject(id.ToString());
        enemy.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
        T controller = enemy.AddComponent<T>();
        controller.id = id;
        controller.properties = properties;
        controller.enemyVisuals = Art(enemy, "visuals").gameObject;
        // The health bar sits 0.7 above the root, and the Guardian's shield bar sits higher, at
        // 0.9.
        controller.healthbarController = HealthBar(enemy, "healthbar", 0.7f);
        controller.crown = Art(enemy, "crown").gameObject;
        controller.crown.transform.localPosition = new Vector3(0, 1, 0);
        return enemy;
    }

    static GameObject Guardian(GuardianProperties properties)
    {
        // Builds the shared enemy layout first, then adds the shield bar, the shield sprite and an
        // animated shield.
        GameObject enemy = Enemy<GuardianEnemyController>(EnemyId.Guardian, properties);
        GuardianEnemyController guardian = enemy.GetComponent<GuardianEnemyController>();
        guardian.shieldHealthBar = HealthBar(enemy, "shieldbar", 0.9f);
        guardian.shieldSprite = Art(enemy, "shieldSprite").gameObject;
        guardian.shield = Art(enemy, "shield").gameObject;
        guardian.shield.AddComponent<Animator>();
        return enemy;
    }

    // The Lich King's visuals carry their own EnemyController (LichKingEnemyController.Init reads it) pointing at themselves.
    static GameObject LichKing(LichKingProperties properties)
    {
        GameObject enemy = Enemy<LichKingEnemyController>(EnemyId.LichKing, properties);
        LichKingEnemyController lich = enemy.GetComponent<LichKingEnemyController>();
        lich.tombstone = Art(enemy, "tombstone").gameObject;
        // This second controller shares the root's health bar and crown objects instead of having
        // its own.
        EnemyController visuals = lich.enemyVisuals.AddComponent<EnemyController>();
        visuals.id = EnemyId.LichKing;
        visuals.properties = properties;
        visuals.enemyVisuals = lich.enemyVisuals;
        visuals.healthbarController = lich.healthbarController;
        visuals.crown = lich.crown;
        return enemy;
    }

    /// <summary>
    /// A HealthBarController child at the given height, with a blood sprite under it.
    /// </summary>
    static HealthBarController HealthBar(GameObject parent, string name, float height)
    {
        HealthBarController bar = Child<HealthBarController>(parent, name);
        bar.transform.localPosition = new Vector3(0, height, 0);
        bar.blood = Art(bar.gameObject, "blood");
        return bar;
    }

    // A tower: TowerController on the root, the base sprite under towerVisuals, the turning barrel (with its fire animation) under it.
    static GameObject Tower(TowerId id, TowerProperties properties, ProjectileProperties projectile)
    {
        GameObject tower = new GameObject(id.ToString());
        TowerController controller = tower.AddComponent<TowerController>();
        controller.id = id;
        controller.properties = properties;
        controller.projectile = projectile;
        controller.towerVisuals = Art(tower, "visuals").gameObject;
        // The barrel is a child of the visuals object, so the parent's transform and active state
        // carry over to it.
        controller.rotatingPart = Art(controller.towerVisuals, "barrel").gameObject;
        controller.rotatingPart.AddComponent<Animator>();
        // A 0.3-second clip, the same length TeleportClip uses by default.
        controller.fireAnimation = new AnimationClip { length = 0.3f };
        // Each tower prefab gets its own new Material for its range.
        controller.rangeMaterial = new Material();
        return tower;
    }

    static GameObject Projectile(ProjectileId id)
    {
        GameObject projectile = Art(null, id + "Projectile").gameObject;
        projectile.AddComponent<ProjectileController>().id = id;
        return projectile;
    }

    /// <summary>
    /// Every tower gets the same upgrade figures here: upgradeMultiplier 1.15, rangeUpgrade 0.05
    /// and damageUpgradeMultiplier 1.05. Only the arguments differ between towers.
    /// </summary>
    static T TowerProps<T>(string name, string description, float range, float fireRate, long damage, EnemyMovementClass targets, Immunity damageType) where T : TowerProperties
    {
        return Make<T>(p =>
        {
            p.towerName = name;
            p.towerDescription = description;
            p.range = range;
            p.fireRate = fireRate;
            p.baseDamage = damage;
            p.upgradeMultiplier = 1.15f;
            p.rangeUpgrade = 0.05f;
            p.damageUpgradeMultiplier = 1.05f;
            p.canTargetByMovement = targets;
            p.damageType = damageType;
            // An empty list that is not null, so reading allowedTargetingMode never finds null.
            // Tiny Tracker replaces it afterwards.
            p.allowedTargetingMode = new List<TargetingMode>();
        });
    }

    /// <summary>
    /// Immunity is set to None before extra runs, so a subtype callback can still set it, as the
    /// Vampire's does.
    /// </summary>
    static T EnemyProps<T>(string name, float speed, EnemyMovementClass movement, int hpPercentage, Action<T> extra = null) where T : EnemyProperties
    {
        return Make<T>(p =>
        {
            p.enemyName = name;
            p.speed = speed;
            p.movement = movement;
            p.immunity = Immunity.None;
            p.hpPercentage = hpPercentage;
            extra?.Invoke(p);
        });
    }

    /// <summary>
    /// Turns (id, weight, levelUnlock) tuples into SpawnRule entries, keeping their order.
    /// </summary>
    static SpawnRules Rules(params (EnemyId id, int weight, int levelUnlock)[] rules)
    {
        return Make<SpawnRules>(s =>
        {
            s.rules = new List<SpawnRule>();
            foreach (var r in rules)
            {
                s.rules.Add(new SpawnRule { enemyId = r.id, weight = r.weight, levelUnlock = r.levelUnlock });
            }
        });
    }

    /// <summary>
    /// Copies the paths into a new list. A spawner can have several, as spawn2a does.
    /// </summary>
    static SpawnerData Spawner(Vector2 position, SpawnRules rules, params WaypointDataPath[] paths)
    {
        return new SpawnerData { position = position, spawnRules = rules, paths = new List<WaypointDataPath>(paths) };
    }

    // Waypoints from the spawner on; each faces the way the enemy walks to reach it.
    static WaypointDataPath Path(Vector2 from, EnemyCategory only, params Vector2[] points)
    {
        WaypointDataPath path = new WaypointDataPath { path = new List<WaypointData>(), allowedCategories = new List<EnemyCategory>() };
        if (only != null)
        {
            path.allowedCategories.Add(only);
        }
        foreach (Vector2 point in points)
        {
            // Only a strictly smaller x faces Left. From (-8,0) the points (-6,0), (0,0), (0,4)
            // and (6,4) all face Right, because a vertical step keeps x equal.
            path.path.Add(new WaypointData { position = point, enemyFacingDirection = point.x < from.x ? EnemyFacingDirection.Left : EnemyFacingDirection.Right });
            from = point;
        }
        return path;
    }

    /// <summary>
    /// Slot ids are given by hand, and they are distinct within each level here.
    /// </summary>
    static TowerSlotData Slot(int id, float x, float y)
    {
        return new TowerSlotData { id = id, position = new Vector2(x, y) };
    }

    /// <summary>
    /// All levels share the same camera figures: size 8 in play and 12 in the intro, both at
    /// (0,2,-10).
    /// </summary>
    static LevelData Level(string id, string scene, List<SpawnerData> spawners, params TowerSlotData[] slots)
    {
        return Make<LevelData>(l =>
        {
            l.levelId = id;
            l.sceneName = scene;
            l.spawners = spawners;
            l.towerSlots = new List<TowerSlotData>(slots);
            l.cameraSize = 8;
            l.cameraPosition = new Vector3(0, 2, -10);
            l.introCameraSize = 12;
            l.introCameraPosition = new Vector3(0, 2, -10);
        });
    }

    /// <summary>
    /// Every quest pays rewards of 5, 10 and 20, and requirement keeps its three values in the
    /// order given.
    /// </summary>
    static QuestTemplate Quest(QuestId id, int levelUnlock, string text, params int[] requirement)
    {
        return Make<QuestTemplate>(q =>
        {
            q.id = id;
            q.levelUnlock = levelUnlock;
            q.questText = text;
            q.requirement = new List<int>(requirement);
            q.reward = new List<int> { 5, 10, 20 };
        });
    }

    static LevelBonusTemplate Bonus(LevelBonusId id, int value, string description)
    {
        return Make<LevelBonusTemplate>(b => { b.bonusId = id; b.value = value; b.description = description; b.avatar = Blank(); });
    }

    /// <summary>
    /// Exactly three tiers, made by calling tier with 0, 1 and 2.
    /// </summary>
    static List<T> Tiers<T>(Func<int, T> tier)
    {
        return new List<T> { tier(0), tier(1), tier(2) };
    }

    static long Price(int tier)
    {
        // Grows with the square of tier+1: tier 0 costs 10, tier 1 costs 40 and tier 2 costs 90.
        return 10 * (tier + 1) * (tier + 1);
    }

    /// <summary>
    /// Creates the ScriptableObject, names it after its type and runs init on it before returning
    /// it. All assets of one type therefore share a name.
    /// </summary>
    static T Make<T>(Action<T> init) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = typeof(T).Name;
        init(asset);
        return asset;
    }

    /// <summary>
    /// Each call makes a new GameObject holding one T. With a null parent it stays a root object.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        if (parent != null)
        {
            // With worldPositionStays set to false, any localPosition set afterwards is relative
            // to the parent.
            child.transform.SetParent(parent.transform, false);
        }
        return child.AddComponent<T>();
    }

    /// <summary>
    /// A child with a SpriteRenderer that shows a new blank sprite.
    /// </summary>
    static SpriteRenderer Art(GameObject parent, string name)
    {
        SpriteRenderer renderer = Child<SpriteRenderer>(parent, name);
        renderer.sprite = Blank();
        return renderer;
    }

    static Sprite Blank()
    {
        // Makes a new 1x1 texture on each call, with a centred pivot, so no two sprites share a
        // texture.
        return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
    }
}

// The teleport clip's two animation events: TeleportController.Finished at the end of each play of "Skill_Teleport".
public class TeleportClip : MonoBehaviour
{
    /// <summary>
    /// The seconds between the two events, matching the 0.3-second clips above.
    /// </summary>
    public float length = 0.3f;
    float timer;
    int events;

    /// <summary>
    /// Re-enabling restarts the count, so each activation yields two Finished calls again.
    /// </summary>
    void OnEnable()
    {
        timer = 0;
        events = 0;
    }

    void Update()
    {
        // After the second event, Update does nothing until OnEnable runs again.
        if (events >= 2)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer >= length)
        {
            // Any overshoot is dropped. With 0.2-second frames the events come at 0.4 and 0.8
            // seconds, not at 0.3 and 0.6.
            timer = 0;
            events++;
            GetComponent<TeleportController>().Finished();
        }
    }
}
