// Host: the scenes the Unity editor would hold (boot, MainMenu, WorldMap, one per level), built in code and wired as the inspector would.
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using static Widgets;

public static class Scenes
{
    /// <summary>
    /// HostGame.Boot loads this name first; its builder makes only a "Startup" object carrying a
    /// Startup component.
    /// </summary>
    public const string Boot = "Boot";

    /// <summary>
    /// Set by Register and read by every scene builder when its scene loads, so Register must run
    /// before MainMenu, WorldMap or any level scene is loaded.
    /// </summary>
    static GameAssets assets;
    /// <summary>
    /// The leaderboard row template; it is assigned only inside the callback handed to
    /// Player.BuildAssets, and stays null until that callback has run.
    /// </summary>
    static GameObject entryPrefab;

    /// <summary>
    /// Each type here gets one row in the upgrades popup, in this order. Each must implement
    /// ISkillUpgrade and have a public field named "controller", because Upgrades casts to that
    /// interface and sets the field by reflection; a type without that field makes GetField return
    /// null and the row fails with a NullReferenceException.
    /// </summary>
    static readonly Type[] skills =
    {
        typeof(InstakillUpgrade), typeof(StunUpgradeController), typeof(ColdFingersUpgradeController),
        typeof(TeleportationUpgradeController), typeof(KnockbackUpgradeController), typeof(RubyThiefUpgradeController),
        typeof(CoinThiefUpgradeController), typeof(PierceUpgradeController), typeof(TowerDamageUpgradeController), typeof(TowerDiscountUpgradeController),
        typeof(TowerCriticalChanceUpgradeController), typeof(TowerCriticalMultiplierUpgradeController),
        typeof(EnemyRewardUpgradeController), typeof(IdleIncomeUpgradeController), typeof(IdleIncomeCollectUpgradeController),
    };

    /// <summary>
    /// Only records builders; nothing is created until SceneManager loads a scene by one of these
    /// names.
    /// </summary>
    public static void Register(GameAssets gameAssets)
    {
        assets = gameAssets;
        Player.BuildAssets(() => entryPrefab = Fill(Child(null, "leaderboardEntry").AddComponent<PlayerCrownLeaderboardEntry>()).gameObject);
        SceneManager.RegisterScene(Boot, () => new GameObject("Startup").AddComponent<Startup>());
        SceneManager.RegisterScene("MainMenu", MainMenu);
        SceneManager.RegisterScene("WorldMap", WorldMap);
        // Several levels can share one sceneName; HashSet.Add returns false for every repeat, so
        // each scene name is registered once and is built from the first level's data that names
        // it. For example, if levels 1-1 and 1-2 both name "Level1", loading "Level1" builds level
        // 1-1's slots and camera.
        HashSet<string> names = new HashSet<string>();
        foreach (WorldData world in assets.progression.worlds)
        {
            foreach (Level level in world.levels)
            {
                // Taken into a local declared inside the loop, so each registered lambda captures
                // its own level's data rather than a shared loop value.
                LevelData data = level.level;
                if (names.Add(data.sceneName))
                {
                    SceneManager.RegisterScene(data.sceneName, () => LevelScene(data));
                }
            }
        }
    }

    /// <summary>
    /// The main menu holds only the PlayFab manager and a Loader canvas carrying the GameLoader.
    /// </summary>
    static void MainMenu()
    {
        new GameObject("PlayfabManager").AddComponent<PlayfabManager>();
        Fill(Child(null, "Loader", typeof(Canvas)).AddComponent<GameLoader>());
    }

    /// <summary>
    /// Creates the managers first, then the camera, the world canvases with their pins, the cloud
    /// transition and finally the gameplay UI. GameplayUI, called last, uses the SoundManager made
    /// here and subscribes to Singleton&lt;MusicManager&gt;.Instance.
    /// </summary>
    static void WorldMap()
    {
        GlobalManager gm = new GameObject("GlobalManager").AddComponent<GlobalManager>();
        gm.progression = assets.progression;
        gm.settings = assets.settings;
        new GameObject("UpgradesManager").AddComponent<UpgradesManager>().upgradesData = assets.upgradesData;
        new GameObject("BoosterManager").AddComponent<BoosterManager>();
        new GameObject("QuestFactory").AddComponent<QuestFactory>();
        new GameObject("AdsManager").AddComponent<AdsManager>();
        SoundManager sound = Fill(new GameObject("SoundManager").AddComponent<SoundManager>());
        new GameObject("MusicManager").AddComponent<MusicManager>();
        new GameObject("GameConfigManager").AddComponent<GameConfigManager>();
        new GameObject("GameStats").AddComponent<GameStats>();
        new GameObject("FacebookManager").AddComponent<FacebookManager>();

        GameObject cam = new GameObject("Main Camera");
        // The tag lets Camera.main find this camera; HostGame.Drag and Tap use Camera.main to turn
        // world points into screen points.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        Camera camera = cam.AddComponent<Camera>();
        camera.orthographicSize = 10;
        gm.cameraZoom = cam.AddComponent<CameraZoomController>();
        // A straight line from (0,0) to (1,1), so zooming in or out moves at a constant rate over
        // its 0.5 s; both directions share one curve object.
        gm.cameraZoom.zoomInCurve = gm.cameraZoom.zoomOutCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        gm.cameraZoom.zoomInDuration = gm.cameraZoom.zoomOutDuration = 0.5f;
        gm.cameraCapture = cam.AddComponent<CameraCapture>();

        gm.worlds = new List<WorldController>();
        // One canvas per world, named from 1: world index 0 is "World 1". Its pins are "Pin
        // world-level", so index 0, level index 2 gives "Pin 1-3", the suffix HostGame.Click
        // matches.
        for (int i = 0; i < assets.progression.worlds.Count; i++)
        {
            WorldController world = Child(null, "World " + (i + 1), typeof(Canvas)).AddComponent<WorldController>();
            for (int j = 0; j < assets.progression.worlds[i].levels.Count; j++)
            {
                // The UIButton lets HostGame.Click find and press the pin by that path suffix.
                GameObject pin = Child(world.transform, "Pin " + (i + 1) + "-" + (j + 1), typeof(UIButton));
                MapPinController mapPin = Fill(pin.AddComponent<MapPinController>());
                // The locked look's texts sit under disabledObj; the level's name and progress under enabledObj.
                mapPin.disabledLevelName.transform.SetParent(mapPin.disabledObj.transform, false);
                mapPin.disabledCrowns.transform.SetParent(mapPin.disabledObj.transform, false);
                foreach (Component c in new Component[] { mapPin.levelName, mapPin.waveProgress, mapPin.incomeProgress, mapPin.waveNumberText, mapPin.incomeText })
                {
                    c.transform.SetParent(mapPin.enabledObj.transform, false);
                }
                // levelPins keeps the same order as the world's levels in the progression data.
                world.levelPins.Add(mapPin);
            }
            gm.worlds.Add(Fill(world));
        }

        // The map transition: when its show or hide animation ends, GlobalManager's
        // InTransitionFinished or OutTransitionFinished runs. It starts inactive.
        UIElement cloud = Child(null, "cloud", typeof(Canvas)).AddComponent<UIElement>();
        cloud.elementName = "cloud";
        cloud.elementCategory = "worldmap";
        cloud.OnInAnimationsFinish.AddListener(gm.InTransitionFinished);
        cloud.OnOutAnimationsFinish.AddListener(gm.OutTransitionFinished);
        cloud.gameObject.SetActive(false);

        gm.gameplayUI = GameplayUI(gm, sound);
    }

    /// <summary>
    /// Builds one "UI" canvas holding every gameplay popup and the HUD. Fields this method does not
    /// assign, such as levelUnlockPlayButton, continueButton and mapButton, are read only after
    /// Fill(ui), so that call must stay ahead of the reparenting and button wiring below.
    /// </summary>
    static GameplayUI GameplayUI(GlobalManager gm, SoundManager sound)
    {
        GameplayUI ui = Child(null, "UI", typeof(Canvas)).AddComponent<GameplayUI>();
        Transform t = ui.transform;

        // The setup callback runs before Fill and before the hide handler is wired, so the tower
        // button prefab is already set at that point.
        ui.towersMenu = Popup<TowersMenuController>(t, "towersMenu", c => c.TowerPrefab = assets.towerButtonPrefab);
        ui.towerUpgrade = Popup<TowerUpgradeController>(t, "towerUpgrade");
        ui.waveFailedPopup = Popup<WaveFailedController>(t, "waveFailedPopup");
        ui.waveCompletedPopup = Popup<WaveCompleteController>(t, "waveCompletedPopup");
        ui.bossWaveComplete = Popup<BossWaveCompleteController>(t, "bossWaveComplete");
        ui.sellTower = Popup<SellTowerController>(t, "sellTower");
        ui.towerProperties = Popup<TowerPropertiesController>(t, "towerProperties", c => c.avatarCollection = assets.towerAvatars);
        // The icon child carries a DOTweenAnimation next to its Image.
        ui.unlockBonus = Popup<UnlockBonusController>(t, "unlockBonus", c => c.bonusIcon = Child<Image>(c, "bonusIcon", typeof(DOTweenAnimation)));
        // The leaderboards scroll: their content's parent is the popup, which carries the ScrollRect.
        ui.levelLeaderboard = Popup<LevelLeaderboard>(t, "levelLeaderboard", c =>
        {
            // Read when the world map scene is built, so the template must exist by then or the
            // field stays null.
            c.playerEntryPrefab = entryPrefab;
            c.gameObject.AddComponent<ScrollRect>();
        });
        ui.profile = Popup<ChangePlayerNameController>(t, "profile", c =>
        {
            // The crowns leaderboard shares the profile popup's object. When the popup finishes
            // showing, the name controller's Init runs first, then the leaderboard's, in the order
            // the listeners were added.
            CrownsLeaderboardController crowns = c.gameObject.AddComponent<CrownsLeaderboardController>();
            crowns.playerEntryPrefab = entryPrefab;
            Fill(crowns).gameObject.AddComponent<ScrollRect>();
            c.GetComponent<UIElement>().OnInAnimationsFinish.AddListener(c.Init);
            c.GetComponent<UIElement>().OnInAnimationsFinish.AddListener(crowns.Init);
        });
        ui.quests = Popup<QuestsUiController>(t, "quests", c =>
        {
            // Three quest slots, named quest0 to quest2.
            for (int i = 0; i < 3; i++)
            {
                c.questControllers.Add(Child<QuestUiController>(c, "quest" + i));
            }
        });
        ui.pregamePopup = Popup<PregamePopupController>(t, "pregamePopup", c =>
        {
            // Three bonus slots, each a UIButton with an animated avatar image.
            for (int i = 0; i < 3; i++)
            {
                BonusUIController bonus = Child(c.transform, "bonus" + i, typeof(UIButton)).AddComponent<BonusUIController>();
                bonus.bonusAvatar = Child<Image>(bonus, "bonusAvatar", typeof(DOTweenAnimation));
                c.bonusUIControllers.Add(Fill(bonus));
            }
        });
        ui.idleIncomePopup = Popup<IdleIncomeMenu>(t, "idleIncomePopup", c =>
        {
            c.countdownController = Child<CountdownController>(c, "countdown");
            // One income element per level across all worlds, named by levelId; levels that share
            // a scene still each get their own element.
            foreach (WorldData world in assets.progression.worlds)
            {
                foreach (Level level in world.levels)
                {
                    c.incomeElements.Add(Child<IdleIncomeElement>(c, "income " + level.level.levelId).gameObject);
                }
            }
        });
        ui.shop = Popup<ShopController>(t, "shop", c =>
        {
            c.localShop = assets.localShop;
            c.iapPackPrefab = assets.iapPackPrefab;
            c.coinPackPrefab = assets.coinPackPrefab;
            c.packSprites = assets.packSprites;
        });
        ui.upgrades = Popup<UpgradesController>(t, "upgrades", Upgrades);
        // The skill data is fetched each time the upgrades popup finishes its show animation.
        ui.upgrades.OnInAnimationsFinish.AddListener(ui.upgrades.GetComponent<UpgradesController>().GetSkillData);
        ui.settingsMenu = Popup<SettingsController>(t, "settingsMenu", c =>
        {
            // Each time the settings popup finishes showing, UpdateUI refreshes it.
            c.GetComponent<UIElement>().OnInAnimationsFinish.AddListener(Fill(c.gameObject.AddComponent<SettingsUIController>()).UpdateUI);
            c.musicToggle = Child<CustomToggleController>(c, "musicToggle");
            c.soundsToggle = Child<CustomToggleController>(c, "soundsToggle");
            // Both directions call ToggleSound, so each flip of the toggle flips the sound once,
            // whether it turns on or off.
            c.soundsToggle.ToggleOn.AddListener(sound.ToggleSound);
            c.soundsToggle.ToggleOff.AddListener(sound.ToggleSound);
            c.musicToggle.ToggleOn.AddListener(Singleton<MusicManager>.Instance.ToggleMusic);
            c.musicToggle.ToggleOff.AddListener(Singleton<MusicManager>.Instance.ToggleMusic);
            // The added UIButtons let a click (and HostGame.Click) reach the toggles; a click runs
            // SimpleToggle.
            On(c.musicToggle.gameObject.AddComponent<UIButton>().gameObject, c.musicToggle.SimpleToggle);
            On(c.soundsToggle.gameObject.AddComponent<UIButton>().gameObject, c.soundsToggle.SimpleToggle);
        });
        ui.tutorialKyle7 = Popup<SpeechTextController>(t, "tutorialKyle7");

        // The HUD.
        ui.waveNumber = Child<TextMeshProUGUI>(Child(t, "waveBox").transform, "waveNumber");
        // The parent of waveNumber is the waveBox, so the whole box starts hidden.
        ui.waveNumber.transform.parent.gameObject.SetActive(false);
        ui.coins = Child<IdleIncomeController>(ui, "coins").gameObject;
        ui.TapDamage = Child<TapDamageController>(ui, "TapDamage").gameObject;
        ui.soundToggle = Child<SettingsToggle>(ui, "soundToggle").gameObject;
        // The HUD sound button calls ToggleSound directly, separately from the settings popup's
        // toggle.
        ui.soundToggle.AddComponent<UIButton>().OnClick.AddListener(sound.ToggleSound);
        ui.musicToggle = Child<SettingsToggle>(ui, "musicToggle").gameObject;
        ui.musicToggle.AddComponent<UIButton>().OnClick.AddListener(Singleton<MusicManager>.Instance.ToggleMusic);
        ui.crownsImage = Child(t, "crownsImage", typeof(DOTweenAnimation));
        ui.crownsTooltip = Child(t, "crownsTooltip", typeof(UIElement));
        // Given a name so it shows up as "crownsTooltip" in HostGame.Screen's list of open
        // elements.
        ui.crownsTooltip.GetComponent<UIElement>().elementName = "crownsTooltip";
        ui.crownsHand = Child(t, "crownsHand", typeof(CrownTutorialDismiss));
        ui.coinSpawner = Child<CoinSpawner>(ui, "coinSpawner");
        ui.speed = Child(t, "speed", typeof(UIButton));
        // Kyle's last hint types its line into the text the kills update.
        SpeechTextController kyle7 = ui.tutorialKyle7.GetComponent<SpeechTextController>();
        ui.kyle7Text = kyle7.textField;
        ui.tutorialKyle7.OnInAnimationsFinish.AddListener(kyle7.ShowText);
        // What the tutorial hides in the top HUD and shows again when it ends.
        ui.hideInTopHUD = new List<GameObject> { ui.speed, ui.TapDamage };
        // Fills the fields not set above; everything below depends on them.
        Fill(ui);
        // SetParent with false keeps the local position. Under the toast, the Play button hides
        // and shows with it, because deactivating a parent deactivates its children.
        ui.levelUnlockPlayButton.transform.SetParent(ui.levelUnlock.transform, false);
        // The unlock toast's Play goes back to the map with the pregame popup of the level that crowns unlock.
        On(ui.levelUnlockPlayButton, () => gm.GoToWorldMap(assets.progression.worlds[0].levels[1].level.levelId));
        // The same reparenting applies to the next lines: each button or text goes under the
        // object that shows it, so it follows that object's visibility.
        ui.continueButton.transform.SetParent(ui.waveFailedPopup.transform, false);
        ui.kyle7Text.transform.SetParent(ui.tutorialKyle7.transform, false);
        ui.questsNotificationText.transform.SetParent(ui.questsNotification.transform, false);
        PregamePopupController pregame = ui.pregamePopup.GetComponent<PregamePopupController>();
        pregame.tooltipText.transform.SetParent(pregame.tooltip.transform, false);
        UnlockBonusController unlockBonus = ui.unlockBonus.GetComponent<UnlockBonusController>();
        unlockBonus.buyText.transform.SetParent(unlockBonus.buyObject.transform, false);
        // The tapacitor notices get fixed texts here; nothing else in this file sets them.
        Child<TextMeshProUGUI>(ui.tapacitor.transform, "text").text = "Tapacitor empty";
        Child<TextMeshProUGUI>(ui.tapacitorTutorial.transform, "text").text = "No taps left: the tapacitor recharges over time";

        // The buttons whose handlers the inspector names.
        On(ui.mapButton, () => gm.GoToWorldMap());
        On(ui.questsButton, gm.OpenQuests);
        On(ui.socialButton, gm.OpenProfile);
        // The speed button made above is wired here to GlobalManager's speed handler.
        On(ui.speed, gm.IncreaseGameSpeed);
        On(ui.continueButton, ui.waveFailedPopup.GetComponent<WaveFailedController>().Continue);
        // The towers menu's Buy places the selected tower, and Info opens its properties popup.
        On(ui.towersMenu.GetComponent<TowersMenuController>().BuyButton, ui.towersMenu.GetComponent<TowersMenuController>().PlaceTower);
        On(ui.towersMenu.GetComponent<TowersMenuController>().InfoButton, ui.towersMenu.GetComponent<TowersMenuController>().ShowTowerProperties);
        On(ui.waveCompletedPopup.GetComponent<WaveCompleteController>().doubleButton, ui.waveCompletedPopup.GetComponent<WaveCompleteController>().Double);
        // Each close button is created here as a new child of its popup and wired at once.
        On(Child(ui.waveCompletedPopup.transform, "closeButton", typeof(UIButton)), ui.waveCompletedPopup.GetComponent<WaveCompleteController>().Hide);
        On(Child(ui.bossWaveComplete.transform, "closeButton", typeof(UIButton)), ui.bossWaveComplete.GetComponent<BossWaveCompleteController>().Hide);
        On(ui.idleIncomePopup.GetComponent<IdleIncomeMenu>().doubleButton, ui.idleIncomePopup.GetComponent<IdleIncomeMenu>().Double);
        On(Child(ui.idleIncomePopup.transform, "collectButton", typeof(UIButton)), () => ui.idleIncomePopup.GetComponent<IdleIncomeMenu>().Collect());
        On(Child(ui.unlockBonus.transform, "closeButton", typeof(UIButton)), () => ui.unlockBonus.Hide());
        // The tower panels' buttons (the towers menu's price sits on its buy button); closing the two tower menus runs
        // GlobalManager's hide handlers.
        TowersMenuController towers = ui.towersMenu.GetComponent<TowersMenuController>();
        towers.towerPrice.transform.SetParent(towers.BuyButton.transform, false);
        TowerUpgradeController upgrade = ui.towerUpgrade.GetComponent<TowerUpgradeController>();
        // The tower upgrade panel's five buttons are created as children of that panel and call
        // the controller's matching actions.
        On(Child(ui.towerUpgrade.transform, "upgradeButton", typeof(UIButton)), upgrade.UpgradeTower);
        On(Child(ui.towerUpgrade.transform, "multiBuy", typeof(UIButton)), upgrade.SetMultiBuy);
        On(Child(ui.towerUpgrade.transform, "targetingModeButton", typeof(UIButton)), upgrade.ChangeTowerTargetingMode);
        On(Child(ui.towerUpgrade.transform, "selectedTargetingButton", typeof(UIButton)), upgrade.ChangeTowerSelectedTargeting);
        On(Child(ui.towerUpgrade.transform, "sellButton", typeof(UIButton)), upgrade.SellTower);
        On(Child(ui.sellTower.transform, "confirmButton", typeof(UIButton)), ui.sellTower.GetComponent<SellTowerController>().SellTower);
        On(Child(ui.sellTower.transform, "cancelButton", typeof(UIButton)), () => ui.sellTower.Hide());
        // The level stops while the sell confirmation is open.
        ui.sellTower.OnInAnimationsFinish.AddListener(gm.PauseActiveSimulator);
        // Pairs with the pause above: the level resumes once the popup's hide animation finishes.
        ui.sellTower.OnOutAnimationsFinish.AddListener(gm.ResumeActiveSimulator);
        On(Child(ui.towerProperties.transform, "closeButton", typeof(UIButton)), () => ui.towerProperties.Hide());
        ui.towersMenu.OnOutAnimationsFinish.AddListener(gm.HideTowersMenu);
        ui.towerUpgrade.OnOutAnimationsFinish.AddListener(gm.HideTowerUpgradeMenu);
        // Both HUD bars start active, while the elements listed next start inactive.
        ui.topHud.gameObject.SetActive(true);
        ui.bottomHud.gameObject.SetActive(true);
        foreach (GameObject hidden in new[] { ui.coins, ui.TapDamage, ui.speed, ui.mapButton, ui.questsButton, ui.tapacitor,
            ui.tapacitorTutorial, ui.towersHand, ui.towersBuyHand, ui.crownsHand, ui.crownsTooltip })
        {
            // Until something activates them, HostGame.Click and Screen skip them, because Shown
            // requires activeInHierarchy.
            hidden.SetActive(false);
        }
        return ui;
    }

    /// <summary>
    /// The object must carry a UIButton; otherwise GetComponent returns null and adding the
    /// listener throws.
    /// </summary>
    static void On(GameObject button, UnityAction action)
    {
        button.GetComponent<UIButton>().OnClick.AddListener(action);
    }

    // A popup: a hidden UIElement with its controller on the same object; its hide-complete calls the controller's OnHideComplete.
    static UIElement Popup<T>(Transform parent, string name, Action<T> setup = null) where T : Component
    {
        // Each popup gets its own Canvas, and Shown treats a disabled canvas as hiding everything
        // under it.
        GameObject go = Child(parent, name, typeof(Canvas));
        UIElement element = go.AddComponent<UIElement>();
        element.elementName = name;
        // The category makes HostGame.Screen list the popup as "name/gameplay".
        element.elementCategory = "gameplay";
        T c = go.AddComponent<T>();
        setup?.Invoke(c);
        Fill(c);
        // Looks up a public OnHideComplete that takes no parameters. Controllers without one
        // simply get no hide listener; with one, it is bound to this instance and runs when the
        // hide animation ends.
        MethodInfo onHide = typeof(T).GetMethod("OnHideComplete", Type.EmptyTypes);
        if (onHide != null)
        {
            element.OnOutAnimationsFinish.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, onHide));
        }
        // Added last, after the controller is filled and wired, so the popup is fully set up
        // before StartHidden turns it off.
        go.AddComponent<StartHidden>();
        return element;
    }

    // Skill rows (a row's cost sits two levels under its buy button, its ruby three) and a row per booster.
    static void Upgrades(UpgradesController upgrades)
    {
        foreach (Type type in skills)
        {
            // Row objects are named after the skill type, so "StunUpgradeController" is the path
            // suffix of that row.
            GameObject row = Child(upgrades.transform, type.Name);
            // TowerDamage and Pierce get their own UI controller subclasses; every other skill
            // uses the base UpgradeUIController.
            UpgradeUIController ui = (UpgradeUIController)row.AddComponent(type == typeof(TowerDamageUpgradeController) ? typeof(UpgradeUIControllerTowerDamage)
                : type == typeof(PierceUpgradeController) ? typeof(UpgradeUIControllerPierce) : typeof(UpgradeUIController));
            ISkillUpgrade skill = (ISkillUpgrade)row.AddComponent(type);
            // Links both ways: the skill's controller field points at the row UI, the UI's skill
            // at the skill, and the UI's buy event calls skill.Upgrade.
            type.GetField("controller").SetValue(skill, ui);
            ui.skill = skill;
            ui.onBuy.AddListener(skill.Upgrade);
            // 32 empty sprite slots.
            ui.frames = new Sprite[32];
            // Removes "Controller" from the type name: "StunUpgradeController" becomes
            // "StunUpgrade", while "InstakillUpgrade" has no such part and stays as it is.
            ui.description = type.Name.Replace("Controller", "");
            // The collect-time row shows minutes.
            ui.formatAsMinutes = type == typeof(IdleIncomeCollectUpgradeController);
            // Only the collect-time row switches its suffix to "min"; the others keep whatever
            // tailingChar already holds.
            ui.tailingChar = ui.formatAsMinutes ? "min" : ui.tailingChar;
            GameObject buy = Child(row.transform, "buy", typeof(UIButton));
            On(buy, ui.BuyUpgrade);
            Transform price = Child(buy.transform, "price").transform;
            ui.cost = Child<TextMeshProUGUI>(price, "cost");
            ui.ruby = Child<Image>(Child(price, "rubyBox").transform, "ruby");
            upgrades.uiControllers.Add(Fill(ui));
        }
        // One row per BoosterId value, named "booster " plus the value's name, each costing 50
        // gems. The description starts with that name and leaves {0} and {1} for later formatting.
        foreach (BoosterId id in Enum.GetValues(typeof(BoosterId)))
        {
            GameObject row = Child(upgrades.transform, "booster " + id);
            BoosterController booster = row.AddComponent<BoosterController>();
            BoosterUIController ui = row.AddComponent<BoosterUIController>();
            booster.id = id;
            booster.gemCost = 50;
            booster.description = id + " {0} for {1} min";
            // Booster and UI hold references to each other, and both are filled before the buttons
            // are wired.
            booster.uiController = Fill(ui);
            ui.controller = Fill(booster);
            // The gem purchase goes through a buyButton created here; the ad button is the one
            // Fill supplies on the UI controller.
            On(Child(row.transform, "buyButton", typeof(UIButton)), booster.BuyWithGems);
            ui.watchAdButton.OnClick.AddListener(booster.WatchAd);
            upgrades.boosterControllers.Add(ui);
        }
    }

    /// <summary>
    /// Builds one level: a LevelController carrying the level's camera values, a themed tilemap
    /// under it, one TowerSlot per slot entry, then a tutorial helper and input objects.
    /// </summary>
    static void LevelScene(LevelData data)
    {
        LevelController level = new GameObject("Level " + data.levelId).AddComponent<LevelController>();
        level.levelId = data.levelId;
        level.cameraPosition = data.cameraPosition;
        level.cameraSize = data.cameraSize;
        level.introCameraPosition = data.introCameraPosition;
        level.introCameraSize = data.introCameraSize;
        // Created at the root and then moved under the level with its local position kept.
        ThemeSelect theme = Child(null, "Theme", typeof(Tilemap)).AddComponent<ThemeSelect>();
        theme.transform.SetParent(level.transform, false);
        theme.themeCollection = assets.themes;
        foreach (TowerSlotData slotData in data.towerSlots)
        {
            TowerSlot slot = new GameObject("Slot " + slotData.id).AddComponent<TowerSlot>();
            slot.transform.SetParent(level.transform, false);
            // Set after parenting, and as a world position, so the slot lands exactly at
            // slotData.position wherever the level object sits.
            slot.transform.position = slotData.position;
            slot.id = slotData.id;
            slot.waveUnlock = slotData.waveUnlock;
            // The BoxCollider2D gives each slot something a tap can hit.
            slot.boxCollider = slot.gameObject.AddComponent<BoxCollider2D>();
            level.towerSlots.Add(slot);
        }
        // Filled only after all slots are added to towerSlots.
        Fill(level);

        // The tutorial's trigger zone sits on the first path, halfway along, so the first creeps walk into it.
        TutorialHelper tutorial = Child<TutorialHelper>(level, "Tutorial");
        BoxCollider2D zone = new GameObject("zone").AddComponent<BoxCollider2D>();
        zone.transform.SetParent(tutorial.tutorialTrigger.transform, false);
        // A 2 by 2 unit trigger area.
        zone.size = new Vector2(2, 2);
        // Without a first spawner, path or waypoint, the zone stays at its parent's origin.
        // Otherwise Count / 2 picks the middle waypoint: 5 waypoints give index 2, and 4 give
        // index 2 as well, the first of the later half.
        if (data.spawners.Count > 0 && data.spawners[0].paths.Count > 0 && data.spawners[0].paths[0].path.Count > 0)
        {
            List<WaypointData> path = data.spawners[0].paths[0].path;
            zone.transform.position = path[path.Count / 2].position;
        }
        // The tutorial's masks and arrow start hidden.
        tutorial.mask.SetActive(false);
        tutorial.maskTower.SetActive(false);
        tutorial.goldmineArrow.SetActive(false);

        // Each level scene gets its own InputManager and EventSystem.
        new GameObject("InputManager").AddComponent<InputManager>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }
}

// DoozyUI's "start hidden": the popup wakes and starts with its scene, then hides without raising its hide events.
public class StartHidden : MonoBehaviour
{
    void Start()
    {
        // Start runs on the object's first frame, after the Awake of every component already on
        // it, so the popup is set up before it turns itself off.
        gameObject.SetActive(false);
    }
}
