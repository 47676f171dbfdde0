/*
 * Runs the game's top-level flow as a singleton. A state machine in Update loads the save on the
 * first frame, shows the world map, and moves into and out of levels through a cloud transition.
 * Each move completes only after InTransitionFinished has run and the additive scene load or
 * unload coroutine has set canShow. Every unlocked level gets its own GameplaySimulator, built
 * from progression data that falls back from level, to world, to global defaults. Every simulator
 * keeps earning idle income and taking tap damage each frame, and outside transitions keeps
 * simulating, whether or not it is shown. Events from the simulators come back to handlers here,
 * which award coins, rubies and crowns, advance the tutorial and save to PlayerPrefs and PlayFab.
 */
using DG.Tweening;
using DoozyUI;
using PlayFab.ClientModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Analytics;
using System.Security.Cryptography;
using PlayFab;
using UnityEngine.SceneManagement;
using DG.Tweening.Plugins.Options;

public class GlobalManager : Singleton<GlobalManager>
{
	/// <summary>
	/// Start replaces this with a new event, so only listeners added after Start receive the
	/// invokes from AddRubies.
	/// </summary>
	[HideInInspector]
	public UnityEvent OnRubiesChanged;
	/// <summary>
	/// Supplies each world's levels, crown requirements and default data sets;
	/// progression.worlds[i] is paired by index with worlds[i].
	/// </summary>
	public GameProgression progression;
	/// <summary>
	/// Map UI per world, indexed in parallel with progression.worlds. The loops that build pins
	/// stop at the first world or level that has no UI.
	/// </summary>
	public List<WorldController> worlds;
	public GameSaveData gameSaveData;
	public GlobalSettings settings;
	public CameraCapture cameraCapture;
	public CameraZoomController cameraZoom;

	/// <summary>
	/// Rebuilt by Load in progression order, holding unlocked levels only. Levels unlocked later
	/// are appended, and the tutorial always drives simulators[0].
	/// </summary>
	[HideInInspector]
	public List<GameplaySimulator> simulators;

	/// <summary>
	/// The scene load or unload currently being awaited by LoadScene or UnloadScene.
	/// </summary>
	AsyncOperation async;

	/// <summary>
	/// The level on screen. It is set by ShowLevel and cleared to null once the return to the map
	/// has finished.
	/// </summary>
	[HideInInspector]
	public GameplaySimulator activeSimulator;
	/// <summary>
	/// Set by the scene coroutines when their async operation is done. It is cleared when a
	/// transition starts and again after Update has applied the transition, so that work runs once.
	/// </summary>
	bool canShow;
	/// <summary>
	/// Startup on the first frame, then WorldMap, TransitionToLevel, Level and TransitionToWorldMap
	/// in a cycle. Paused freezes everything in Update.
	/// </summary>
	GlobalState state;
	/// <summary>
	/// Set by InTransitionFinished. Update needs both this flag and canShow before it finishes a
	/// transition.
	/// </summary>
	bool transitionFinished;
	/// <summary>
	/// Kept from ShowLevel so UnloadScene later removes the same additive scene it loaded.
	/// </summary>
	string sceneName;
	/// <summary>
	/// -1 means the tapacitor hint has not been shown this session. NoMoreTaps also checks a
	/// PlayerPrefs key, so the hint appears at most once per install.
	/// </summary>
	int tutorialTapacitor = -1;

	public GameplayUI gameplayUI;

	/// <summary>
	/// When true, UpdateSimulators skips only the active simulator, and background levels keep
	/// running.
	/// </summary>
	bool pauseActiveSimulator;

	/// <summary>
	/// Parent of every simulator GameObject. LoadProgress destroys and recreates it, so a reload
	/// drops the old simulators.
	/// </summary>
	GameObject simulatorsParent;

	/// <summary>
	/// A level whose pregame popup should open once the world map is back on screen; it is cleared
	/// after the popup opens.
	/// </summary>
	GameplaySimulator freshUnlock;

	// tutorial
	const int numTutorialSteps = 6;
	[HideInInspector] public GameObject tutorialHand;
	/// <summary>
	/// Found lazily in Update during the TheyBeComing step, then disabled and re-enabled by the
	/// TapSnailiens and GatherCoins steps.
	/// </summary>
	BoxCollider2D tutorialTrigger;
	// end tutorial

	// scene stuff
	bool towersMenuVisible;
	/// <summary>
	/// The towers menu and the upgrade menu each track their own visibility, so closing one hides
	/// the slot selectors only when the other is closed too.
	/// </summary>
	bool towerUpgradeVisible;

	/// <summary>
	/// Any stored step other than Complete counts as tutorial, including TheyBeComing.
	/// </summary>
	public bool IsTutorial()
	{
		return gameSaveData.tutorialStep != (int)TutorialStep.Complete;
	}

	/// <summary>
	/// Casts the stored int without a range check.
	/// </summary>
	public TutorialStep GetTutorialStep()
	{
		return (TutorialStep)gameSaveData.tutorialStep;
	}

	/// <summary>
	/// Startup makes the first unpaused Update perform the load.
	/// </summary>
	public void Start()
	{
		state = GlobalState.Startup;
		OnRubiesChanged = new UnityEvent();
	}

	void Update()
	{
		// Escape leaves a level for the map only after the tutorial; on the map, during
		// transitions or in the tutorial it quits the application.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (state == GlobalState.Level && !IsTutorial())
			{
				GoToWorldMap();
			}
			else
			{
				Application.Quit();
			}
		}

		// Paused returns before startup as well, so a pause before the first frame also delays the
		// load.
		if (state == GlobalState.Paused)
		{
			return;
		}



		// Load must come first because CheckIdleIncome and StartWaves iterate the simulators it
		// builds. Save stores any unfinished tutorial as TheyBeComing, so a restart mid-tutorial
		// reopens the first tutorial level.
		if (state == GlobalState.Startup)
		{
			Load();
			CheckIdleIncome();
			StartWaves();
			state = GlobalState.WorldMap;
			if (gameSaveData.tutorialStep == (int)TutorialStep.TheyBeComing)
				TriggerTutorialStep(TutorialStep.TheyBeComing);
			return;
		}

		// Idle income and tap damage advance for every simulator in every non-paused state,
		// including transitions, even though simulation itself is skipped then.
		UpdateIdleIncome(Time.deltaTime);
		UpdateTapDamage(Time.deltaTime);

		// While a transition is in flight, the method returns here every frame, so
		// UpdateSimulators does not run until the state leaves the transition.
		if (state == GlobalState.TransitionToLevel || state == GlobalState.TransitionToWorldMap)
		{
			if (canShow && transitionFinished)
			{
				// Each HUD toggle uses the direction of travel: true when entering a level, false
				// when returning to the map, or the reverse for map-only widgets.
				gameplayUI.mapButton.SetActive(state == GlobalState.TransitionToLevel);

				gameplayUI.socialButton.SetActive(state != GlobalState.TransitionToLevel);

				gameplayUI.questsButton.SetActive(state == GlobalState.TransitionToLevel);

				gameplayUI.coins.SetActive(state == GlobalState.TransitionToLevel);
				gameplayUI.crowns.SetActive(state != GlobalState.TransitionToLevel);

				// During the tutorial the speed and tap damage widgets are left as they are, so
				// TriggerTutorialStep keeps control of the HUD.
				if (!IsTutorial())
				{
					gameplayUI.speed.SetActive(state == GlobalState.TransitionToLevel);

					gameplayUI.TapDamage.SetActive(state == GlobalState.TransitionToLevel);
				}

				if (state == GlobalState.TransitionToLevel)
				{
					// World map canvases are disabled in a level and re-enabled in the map branch
					// below.
					for (int i = 0; i < worlds.Count; i++)
					{
						worlds[i].GetComponent<Canvas>().enabled = false;
					}

					// Music follows whether the level's boss has already spawned in the current
					// wave.
					Singleton<MusicManager>.Instance.PlayGameMusic(activeSimulator.WaveStats.bossSpawned);

					ResetGameSpeedIndicator();

					// The simulator starts drawing only now, after the scene has loaded.
					activeSimulator.renderingState = SimulatorRenderingState.Rendering;
					activeSimulator.questManager.UpdateNotification();

					cameraZoom.ZoomIn(activeSimulator.levelData.cameraPosition, activeSimulator.levelData.cameraSize);
					// A wave that ended while the level was off screen shows its result popup on
					// arrival.
					if (activeSimulator._simulatorState == SimulatorState.WaveFailed)
					{
						ShowWaveFailed(activeSimulator.CurrentWave);
					}
					else if (activeSimulator._simulatorState == SimulatorState.WaveCompleted)
					{
						ShowWaveCompleted(activeSimulator.CurrentWave);
					}

					// The first speech bubble appears here, because
					// TriggerTutorialStep(TheyBeComing) only opens the level.
					if (gameSaveData.tutorialStep == (int)TutorialStep.TheyBeComing)
					{ 
						gameplayUI.tuturialKyle1.Show();
					}
				}
				else
				{
					// A level unlocked from inside another level gets its pregame popup once the
					// map is visible again.
					if (freshUnlock != null)
					{
						ShowPregamePopup(freshUnlock);
						freshUnlock = null;
					}

					gameplayUI.prevButton.SetActive(true);
					gameplayUI.nextButton.SetActive(true);

					for (int i = 0; i < worlds.Count; i++)
					{
						worlds[i].GetComponent<Canvas>().enabled = true;
					}
				}

				// Hiding the cloud reveals the new view; clearing canShow stops this block from
				// repeating on later frames.
				UIManager.HideUiElement("cloud", "worldmap");
				canShow = false;
			}
			return;
		}
		else if (state == GlobalState.Level)
		{
			// In the first tutorial step, any enemy whose collider overlaps the trigger box starts
			// the TapSnailiens step. The trigger lookup is cached after the first frame.
			if (IsTutorial() && gameSaveData.tutorialStep == (int)TutorialStep.TheyBeComing)
			{
				List<EnemyData> enemies = simulators[0].GetEnemies();
				if (tutorialTrigger == null)
				{
					tutorialTrigger = FindObjectOfType<TutorialHelper>().tutorialTrigger.GetComponentInChildren<BoxCollider2D>();
				}
				for (int i=0; i<enemies.Count; i++)
				{
					if (enemies[i].enemyVisuals.GetComponent<BoxCollider2D>().bounds.Intersects(tutorialTrigger.bounds))
					{
						TriggerTutorialStep(TutorialStep.TapSnailiens);
					}
				}
			}
		}

		// Reached only in WorldMap and Level states; transitions and Startup return earlier.
		UpdateSimulators(Time.deltaTime);
	}

	/// <summary>
	/// Advances the scripted tutorial on simulators[0]. Each step writes its numeric value to
	/// tutorialStep, hides the previous speech bubble and shows the next. It pauses the simulator
	/// wherever the player must act and resumes it afterwards. Steps are reached from Update,
	/// EnemyKilled, OnCoinsChanged, ShowTowersMenu and WaveCompleted as the player's actions meet
	/// each condition.
	/// </summary>
	public void TriggerTutorialStep(TutorialStep step)
	{
		// Each step is reported as a custom analytics event before its UI changes.
		AnalyticsEvent.Custom("tutorial", new Dictionary<string, object> { { "step", step } });
		// The first step hides the top and bottom HUD and opens the first level directly, without
		// a pregame popup.
		if (step == TutorialStep.TheyBeComing)
		{
			for (int i = 0; i < gameplayUI.hideInTopHUD.Count; i++)
			{
				gameplayUI.hideInTopHUD[i].SetActive(false);
			}

			gameplayUI.bottomHud.gameObject.SetActive(false);

			ShowLevel(simulators[0]);
		}
		else if (step == TutorialStep.TapSnailiens)
		{
			// These raw numbers are what GetTutorialStep casts back, so they must match the
			// TutorialStep values.
			gameSaveData.tutorialStep = 1;
			gameplayUI.tuturialKyle1.Hide();
			gameplayUI.tutorialKyle2.Show();
			FindObjectOfType<TutorialHelper>().mask.SetActive(true);
			tutorialTrigger.enabled = false;
			// Enemies freeze while the mask asks the player to tap them; GatherCoins resumes play.
			simulators[0]._simulatorState = SimulatorState.Paused;
		}
		else if (step == TutorialStep.GatherCoins)
		{
			gameSaveData.tutorialStep = 2;
			simulators[0]._simulatorState = SimulatorState.WavePlaying;
			gameplayUI.tutorialKyle2.Hide();
			FindObjectOfType<TutorialHelper>().mask.SetActive(false);
			tutorialTrigger.enabled = true;
			gameplayUI.tutorialKyle3.Show();
		}
		else if (step == TutorialStep.TapTowerSlot)
		{
			gameSaveData.tutorialStep = 3;

			gameplayUI.tutorialKyle3.Hide();

			gameplayUI.tutorialKyle4.Show();
			// Play pauses again while the player is pointed at a tower slot.
			simulators[0]._simulatorState = SimulatorState.Paused;
			FindObjectOfType<TutorialHelper>().maskTower.SetActive(true);
		}
		else if (step == TutorialStep.SelectTower)
		{
			gameSaveData.tutorialStep = 4;
			gameplayUI.tutorialKyle4.Hide();
			gameplayUI.tutorialKyle5.Show();
			gameplayUI.towersHand.SetActive(true);
			FindObjectOfType<TutorialHelper>().maskTower.SetActive(false);
		}
		else if (step == TutorialStep.BuyTower)
		{
			gameSaveData.tutorialStep = 5;
			gameplayUI.tutorialKyle5.Hide();
			gameplayUI.tutorialKyle6.Show();
			gameplayUI.towersHand.SetActive(false);
			gameplayUI.towersBuyHand.SetActive(true);
		}
		else if (step == TutorialStep.FinishWave)
		{
			gameSaveData.tutorialStep = 6;
			// The count comes from the level's objective text; a text of "1" drops the plural "s".
			gameplayUI.tutorialKyle7.GetComponentInChildren<SpeechTextController>(true).displayText = "Crush " + activeSimulator.GetLevelController().objectiveText.text + " more Snailien" + (activeSimulator.GetLevelController().objectiveText.text.Equals("1") ? "" : "s") + " to complete the wave";
			gameplayUI.tutorialKyle7.Show();
			gameplayUI.tutorialKyle6.Hide();
			gameplayUI.towersBuyHand.SetActive(false);
			activeSimulator.GetLevelController().gameObject.GetComponentInChildren<TutorialHelper>().goldmineArrow.SetActive(true);
			// Play resumes so the player can finish the wave, which WaveCompleted turns into
			// Complete.
			simulators[0]._simulatorState = SimulatorState.WavePlaying;
		}
		else if (step == TutorialStep.Complete)
		{
			// Completion restores every HUD element the first step hid.
			gameSaveData.tutorialStep = (int)TutorialStep.Complete;
			activeSimulator.GetLevelController().gameObject.GetComponentInChildren<TutorialHelper>().goldmineArrow.SetActive(false);
			gameplayUI.tutorialKyle7.Hide();
			for (int i = 0; i < gameplayUI.hideInTopHUD.Count; i++)
			{
				gameplayUI.hideInTopHUD[i].SetActive(true);
			}
			gameplayUI.bottomHud.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Advances each simulator, skipping the active one only while pauseActiveSimulator is set.
	/// </summary>
	void UpdateSimulators(float deltaTime)
	{
		for (int i = 0; i < simulators.Count; i++)
		{
			if (!pauseActiveSimulator || simulators[i] != activeSimulator)
			{
				simulators[i].UpdateSimulation(deltaTime);
			}
		}
	}

	void UpdateIdleIncome(float deltaTime)
	{
		for (int i = 0; i < simulators.Count; i++)
		{
			simulators[i].UpdateIdleIncome(deltaTime);
		}
	}

	void UpdateTapDamage(float deltaTime)
	{
		for (int i = 0; i < simulators.Count; i++)
		{
			simulators[i].UpdateTapDamage(deltaTime);
		}
	}

	/// <summary>
	/// Restarts each simulator at its saved current wave. Before Load the list is null, and the
	/// method returns.
	/// </summary>
	public void StartWaves()
	{
		if (simulators == null) return;

		for (int i = 0; i < simulators.Count; i++)
		{
			simulators[i].StartWave(simulators[i].CurrentWave);
		}
	}

	/// <summary>
	/// Called once from Load after LoadProgress. CheckLevelUnlock subscribes later simulators
	/// itself, so calling this again would subscribe every handler twice.
	/// </summary>
	void AddListeners()
	{
		for (int i = 0; i < simulators.Count; i++)
		{
			simulators[i].OnWaveFailed.AddListener(WaveFailed);

			simulators[i].OnEnemySpawned.AddListener(EnemySpawned);

			simulators[i].OnEnemyKilled.AddListener(EnemyKilled);

			simulators[i].OnWaveCompleted.AddListener(WaveCompleted);

			simulators[i].OnWaveStarted.AddListener(WaveStarted);

			simulators[i].OnIdleIncome.AddListener(IdleIncome);

			simulators[i].OnCoinsChanged.AddListener(OnCoinsChanged);
		}
	}

	/// <summary>
	/// Backgrounding saves, which stamps lastPlayTimestamp. Resuming measures time away against
	/// that stamp in CheckIdleIncome.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			Save();
		}
		else
		{
			CheckIdleIncome();
		}
	}

	void OnApplicationQuit()
	{
		Save();
	}

	/// <summary>
	/// Builds a fresh save from the live values and each simulator's level data. Upgrades are
	/// appended under "upgrades", and the same JSON goes to PlayerPrefs and to PlayFab.
	/// </summary>
	public void Save()
	{
		// Before Load there is nothing to save.
		if (gameSaveData == null) return;

		GameSaveData data = new GameSaveData();

		data.levels = new List<LevelSaveData>();

		data.rubies = gameSaveData.rubies;
		data.crowns = gameSaveData.crowns;
		// Local time, compared with DateTime.Now again in CheckIdleIncome.
		data.lastPlayTimestamp = System.DateTime.Now;
		// An unfinished tutorial is stored as TheyBeComing, so a later start replays it from the
		// beginning.
		data.tutorialStep = gameSaveData.tutorialStep != (int)TutorialStep.Complete ? (int)TutorialStep.TheyBeComing : gameSaveData.tutorialStep;
		data.tutorialCrowns = gameSaveData.tutorialCrowns;

		// Level progress is written only once the tutorial is complete; a mid-tutorial save stores
		// no levels.
		if (data.tutorialStep != (int)TutorialStep.TheyBeComing)
		{
			for (int i = 0; i < simulators.Count; i++)
			{
				data.levels.Add(simulators[i].GetCurrentSaveData());
			}
		}

		JSONObject json = data.GetJson();
		json.AddField("upgrades", Singleton<UpgradesManager>.Instance.GetJson());
		PlayerPrefs.SetString("gameSave", json.ToString());

		// The freshly built snapshot replaces the in-memory save, so later reads of gameSaveData
		// see the same values that were just written; an unfinished tutorial keeps its current step.
		data.tutorialStep = gameSaveData.tutorialStep;
		gameSaveData = data;
		Singleton<PlayfabManager>.Instance.SavePlayerProgress(json.ToString()); 
	}

	/// <summary>
	/// Creates a simulator for each unlocked level and sets up each level pin, walking worlds and
	/// levels in progression order. A return on missing UI exits both loops, so every later world
	/// is skipped too.
	/// </summary>
	void LoadProgress()
	{
		if (simulatorsParent != null)
		{
			GameObject.DestroyImmediate(simulatorsParent);
		}

		simulatorsParent = new GameObject();
		simulatorsParent.name = "simulators";
		simulatorsParent.transform.SetParent(transform);

		for (int i = 0; i < progression.worlds.Count; i++)
		{
			if (worlds.Count == i) return; // don't have the ui for this world yet
			worlds[i].worldName.text = progression.worlds[i].worldName;
			for (int j = 0; j < progression.worlds[i].levels.Count; j++)
			{
				if (worlds[i].levelPins.Count == j) return; // don't have the ui for this level yet

				// A level counts as unlocked when its save says so or when it needs no crowns; a
				// requirement of 0 makes it unlocked on every load.
				bool levelUnlocked = gameSaveData.GetLevelSaveData(progression.worlds[i].levels[j].level.levelId).unlocked || progression.worlds[i].levels[j].bossKillsRequired == 0;
				if (levelUnlocked)
				{
					// Each simulator gets its own GameObject under simulatorsParent, named like
					// "simulator 1-2" for world 1, level 2.
					GameObject simulatorHolder = new GameObject();

					simulatorHolder.transform.SetParent(simulatorsParent.transform);
					simulatorHolder.name = "simulator " + (i + 1).ToString() + "-" + (j + 1).ToString();

					GameplaySimulator simulator = simulatorHolder.AddComponent<GameplaySimulator>();

					simulator.levelData = progression.worlds[i].levels[j].level;
					simulator.shortName = (i + 1).ToString() + "-" + (j + 1).ToString();

					// Each data set falls back from the level, to the world default, to the global
					// default; all eight fields use the same chain.
					simulator.gameplayData = progression.worlds[i].levels[j].gameplayData;
					if (simulator.gameplayData == null)
					{
						simulator.gameplayData = progression.worlds[i].defaultGameplayData;
					}
					if (simulator.gameplayData == null)
					{
						simulator.gameplayData = progression.defaultGameplayData;
					}

					simulator.enemyCollection = progression.worlds[i].levels[j].enemyCollection;
					if (simulator.enemyCollection == null)
					{
						simulator.enemyCollection = progression.worlds[i].defaultEnemyCollection;
					}
					if (simulator.enemyCollection == null)
					{
						simulator.enemyCollection = progression.defaultEnemyCollection;
					}

					simulator.towerCollection = progression.worlds[i].levels[j].towerCollection;
					if (simulator.towerCollection == null)
					{
						simulator.towerCollection = progression.worlds[i].defaultTowerCollection;
					}
					if (simulator.towerCollection == null)
					{
						simulator.towerCollection = progression.defaultTowerCollection;
					}

					simulator.projectileCollection = progression.worlds[i].levels[j].projectileCollection;
					if (simulator.projectileCollection == null)
					{
						simulator.projectileCollection = progression.worlds[i].defaultProjectileCollection;
					}
					if (simulator.projectileCollection == null)
					{
						simulator.projectileCollection = progression.defaultProjectileCollection;
					}

					simulator.visualsCollection = progression.worlds[i].levels[j].visualsCollection;
					if (simulator.visualsCollection == null)
					{
						simulator.visualsCollection = progression.worlds[i].defaultVisualsCollection;
					}
					if (simulator.visualsCollection == null)
					{
						simulator.visualsCollection = progression.defaultVisualsCollection;
					}

					simulator.wavesData = progression.worlds[i].levels[j].waveData;
					if (simulator.wavesData == null)
					{
						simulator.wavesData = progression.worlds[i].defaultWaveData;
					}
					if (simulator.wavesData == null)
					{
						simulator.wavesData = progression.defaultWaveData;
					}

					simulator.pricingData = progression.worlds[i].levels[j].pricingData;
					if (simulator.pricingData == null)
					{
						simulator.pricingData = progression.worlds[i].defaultPricingData;
					}
					if (simulator.pricingData == null)
					{
						simulator.pricingData = progression.defaultPricingData;
					}

					simulator.tapDamageProperties = progression.worlds[i].levels[j].tapDamageProperties;
					if (simulator.tapDamageProperties == null)
					{
						simulator.tapDamageProperties = progression.worlds[i].defaultTapDamageProperties;
					}
					if (simulator.tapDamageProperties == null)
					{
						simulator.tapDamageProperties = progression.defaultTapDamageProperties;
					}

					// Init receives this level's saved data, looked up by levelId.
					simulator.Init(gameSaveData.GetLevelSaveData(simulator.levelData.levelId));

					simulators.Add(simulator);

					simulator.mapDisplayName = (i + 1).ToString() + "-" + (j + 1).ToString();
					worlds[i].levelPins[j].levelName.text = (i + 1).ToString() + "-" + (j + 1).ToString();
					worlds[i].levelPins[j].Init(simulator);
					// The lambda captures this iteration's simulator, so each pin opens its own
					// level.
					worlds[i].levelPins[j].GetComponent<UIButton>().OnPointerDown.AddListener(() => { ShowPregamePopup(simulator); });

					// Levels free of crown requirements are started at once.
					if (progression.worlds[i].levels[j].bossKillsRequired == 0)
					{
						simulator.FirstStart();
					}

					// Both branches assign the same value, so showData always matches the saved
					// started flag.
					if (simulator.GetCurrentSaveData().started)
					{
						worlds[i].levelPins[j].showData = simulator.GetCurrentSaveData().started;
					}
					else
					{
						worlds[i].levelPins[j].showData = simulator.GetCurrentSaveData().started;
					}
				}


				// A locked pin gets a handler that flashes the crown counter instead of opening a
				// level.
				if (!levelUnlocked)
				{
					worlds[i].levelPins[j].GetComponent<UIButton>().OnPointerDown.AddListener(() => { OnClickDisabledPin(); });
				}
				worlds[i].levelPins[j].enabledObj.SetActive(levelUnlocked);
				worlds[i].levelPins[j].disabledObj.SetActive(!levelUnlocked);
				// Shows the crowns still missing; a requirement of 5 with 2 crowns gives "Get 3".
				worlds[i].levelPins[j].disabledCrowns.text = "Get " + (progression.worlds[i].levels[j].bossKillsRequired - gameSaveData.crowns).ToString();
				worlds[i].levelPins[j].disabledLevelName.text = (i + 1).ToString() + "-" + (j + 1).ToString();
			}
		}
	}

	/// <summary>
	/// Opens the pregame popup for one level. Listeners are removed before the new one is added, so
	/// Play starts only the most recently chosen level.
	/// </summary>
	public void ShowPregamePopup(GameplaySimulator simulator)
	{
		UIManager.Soundy.PlaySound("Tap");
		gameplayUI.pregamePopup.GetComponent<Canvas>().enabled = true;
		gameplayUI.pregamePopup.Show();
		gameplayUI.pregamePopup.GetComponent<PregamePopupController>().playButton.OnClick.RemoveAllListeners();
		// Play begins the level transition and then closes the popup.
		gameplayUI.pregamePopup.GetComponent<PregamePopupController>().playButton.OnClick.AddListener(() => { Singleton<GlobalManager>.Instance.ShowLevel(simulator); HidePregamePopup(); });

		gameplayUI.pregamePopup.GetComponent<PregamePopupController>().Init(simulator);
	}

	public void HidePregamePopup()
	{
		gameplayUI.pregamePopup.Hide();
	}

	/// <summary>
	/// The hand and tooltip appear only until tutorialCrowns is set. The crown counter always
	/// flashes red then back to white, taking 0.15 s for each half.
	/// </summary>
	public void OnClickDisabledPin()
	{
		if (!gameSaveData.tutorialCrowns)
		{
			gameplayUI.crownsHand.SetActive(true);
			gameplayUI.crownsTooltip.SetActive(true);
			gameplayUI.crownsTooltip.GetComponent<UIElement>().Show();
		}

		gameplayUI.crownsImage.GetComponent<DOTweenAnimation>().DORestart();
		gameplayUI.bossKills.DOColor(Color.red, 0.15f).OnComplete(() => { gameplayUI.bossKills.DOColor(Color.white, 0.15f); });
	}

	/// <summary>
	/// Order matters: it reads the save, fills the HUD, builds simulators, subscribes to them,
	/// loads upgrades from the same JSON and then asks PlayFab for free rubies.
	/// </summary>
	public void Load()
	{
		gameSaveData = new GameSaveData();
		string rawJSON = PlayerPrefs.GetString("gameSave");
		if (rawJSON != null)
			gameSaveData.LoadFromJson(rawJSON);
		gameplayUI.rubies.SetNumber(gameSaveData.rubies);
		gameplayUI.bossKills.text = gameSaveData.crowns.ToString();

		simulators = new List<GameplaySimulator>();

		if (progression != null)
		{
			LoadProgress();
		}

		AddListeners();
		// Upgrades are read from the same raw string; a missing field gives an empty object, so
		// UpgradesManager still loads.
		JSONObject root = new JSONObject(rawJSON);
		JSONObject upgradesJson = root.GetField("upgrades");
		if (upgradesJson == null) upgradesJson = new JSONObject();
		Singleton<UpgradesManager>.Instance.Load(upgradesJson.ToString());

		pauseActiveSimulator = false;

		// The reply arrives later, asynchronously. Rubies are added only when
		// Data.freeRubies.Value exists, and any missing level of that path adds nothing.
		Singleton<PlayfabManager>.Instance.GetFreeRubies((ExecuteCloudScriptResult r) =>
		{
			JSONObject response = new JSONObject(r.FunctionResult.ToString());
			if (response.HasField("Data"))
			{
				JSONObject data = response.GetField("Data");
				if (data.HasField("freeRubies"))
				{
					JSONObject freeRubies = data.GetField("freeRubies");
					if (freeRubies.HasField("Value"))
					{
						// Int64.Parse throws on a value that is not a whole number.
						long addRubies = Int64.Parse(freeRubies.GetField("Value").str);
						AddRubies(addRubies);
					}
				}
			}
		}, Singleton<PlayfabManager>.Instance.DebugError);

		// The local save is removed once it has been read, so a local copy exists again only after
		// the next Save call, such as on pause, on quit, after a wave or on returning to the map.
		// Its data version goes with it, so a start before that Save fetches the server's copy again.
		PlayerPrefs.DeleteKey("gameSave");
		PlayerPrefs.DeleteKey("dataVersion");
	}

	public void AddRubies(int amount)
	{
		AddRubies((BigInteger)amount);
	}

	/// <summary>
	/// Updates the HUD counter, then notifies listeners of OnRubiesChanged.
	/// </summary>
	public void AddRubies(BigInteger amount)
	{
		gameSaveData.rubies = gameSaveData.rubies + amount;
		gameplayUI.rubies.SetNumber(gameSaveData.rubies);

		OnRubiesChanged.Invoke();
	}

	/// <summary>
	/// Returns zero before Load has created the save data.
	/// </summary>
	public BigInteger GetRubies()
	{
		if (gameSaveData != null)
		{
			return gameSaveData.rubies;
		}

		return BigInteger.Zero;
	}

	/// <summary>
	/// Starts the move into a level. It sets the state, marks a level's first visit on its pins and
	/// snaps the camera to the intro view. It then shows the cloud. The scene itself starts loading
	/// later, in InTransitionFinished.
	/// </summary>
	public void ShowLevel(GameplaySimulator simulator)
	{
		gameplayUI.prevButton.SetActive(false);
		gameplayUI.nextButton.SetActive(false);
		state = GlobalState.TransitionToLevel;
		activeSimulator = simulator;
		// A level entered for the first time is started here, and every pin for it starts showing
		// data.
		if (!activeSimulator.GetCurrentSaveData().started)
		{
			activeSimulator.FirstStart();

			for (int i = 0; i < worlds.Count; i++)
			{
				for (int j = 0; j < worlds[i].levelPins.Count; j++)
				{
					if (worlds[i].levelPins[j].simulator == activeSimulator)
					{
						worlds[i].levelPins[j].showData = true;
					}
				}
			}
		}
		sceneName = activeSimulator.levelData.sceneName;
		canShow = false;
		transitionFinished = false;
		// Needs activeSimulator, which was set above.
		SetCameraIntroSize();
		UIManager.ShowUiElement("cloud", "worldmap");
	}

	/// <summary>
	/// Does the work between the two halves of the cloud transition. Going in, it points the HUD at
	/// the active simulator and starts LoadScene. Going out, it unhooks the HUD, collects the
	/// level's coins and starts UnloadScene. Update finishes the transition once the coroutine sets
	/// canShow.
	/// </summary>
	public void InTransitionFinished()
	{
		if (state == GlobalState.TransitionToLevel)
		{
			if (activeSimulator.Wave.type == WaveRule.WaveType.Boss)
				gameplayUI.SetWaveNumber(activeSimulator.WaveStats.bossName);
			else
				gameplayUI.SetWaveNumber("Wave " + activeSimulator.CurrentWave);

			gameplayUI.towersMenu.GetComponent<TowersMenuController>().towerCollection = activeSimulator.towerCollection;
			gameplayUI.coins.GetComponent<IdleIncomeController>().Init(activeSimulator);
			if (!IsTutorial())
			{
				gameplayUI.waveNumber.transform.parent.gameObject.SetActive(true);
			}

			activeSimulator.tapDamage.uiController = gameplayUI.TapDamage.GetComponent<TapDamageController>();
			activeSimulator.tapDamage.UpdateUI();

			activeSimulator.SetNumKillsLeft();

			transitionFinished = true;
			StartCoroutine("LoadScene");
		}
		else if (state == GlobalState.TransitionToWorldMap)
		{
			gameplayUI.waveNumber.transform.parent.gameObject.SetActive(false);
			gameplayUI.coins.GetComponent<IdleIncomeController>().simulator = null;
			activeSimulator.tapDamage.uiController = null;

			// Coins are collected before the HUD loses the level.
			activeSimulator.CollectCoins();
			transitionFinished = true;
			StartCoroutine("UnloadScene");
		}
	}

	/// <summary>
	/// Settles the state after the cloud transition. Entering ends in Level. Leaving frees unused
	/// assets, refreshes the pins, clears the active level and switches every simulator to
	/// headless.
	/// </summary>
	public void OutTransitionFinished()
	{
		if (state == GlobalState.TransitionToLevel)
		{
			state = GlobalState.Level;
		}
		else if (state == GlobalState.TransitionToWorldMap)
		{
			Resources.UnloadUnusedAssets();

			LevelPin[] pins = FindObjectsOfType<LevelPin>();
			for (int i = 0; i < pins.Length; i++)
			{
				pins[i].UpdateProgress();
				if (pins[i].simulator == activeSimulator)
				{
					pins[i].UpdateMapSprite();
				}
			}

			activeSimulator = null;
			// The local array hides the field of the same name and holds every GameplaySimulator
			// found in the scene.
			GameplaySimulator[] simulators = FindObjectsOfType<GameplaySimulator>();
			for (int i = 0; i < simulators.Length; i++)
			{
				simulators[i].renderingState = SimulatorRenderingState.Headless;
			}
			state = GlobalState.WorldMap;
		}
	}

	/// <summary>
	/// The scene loads additively, so this manager and all simulators stay alive; canShow is set
	/// only after the load completes.
	/// </summary>
	IEnumerator LoadScene()
	{
		async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

		while (!async.isDone)
		{
			yield return async;
		}

		canShow = true;
	}
	/// <summary>
	/// Unloads the scene name kept from ShowLevel, then sets canShow.
	/// </summary>
	IEnumerator UnloadScene()
	{
		async = SceneManager.UnloadSceneAsync(sceneName);
		while (!async.isDone)
		{
			yield return async;
		}

		canShow = true;
	}

	/// <summary>
	/// Saves, reports the active level's score and switches to menu music. An optional levelId
	/// picks a level whose pregame popup should open on the map.
	/// </summary>
	public void GoToWorldMap(string levelId = null)
	{
		Save();

		if (activeSimulator != null)
		{
			Singleton<PlayfabManager>.Instance.SubmitLevelScore(activeSimulator.levelData.levelId, activeSimulator.CurrentWave);
		}

		Singleton<MusicManager>.Instance.PlayMenuMusic();

		if (levelId != null)
		{
			for (int i = 0; i < simulators.Count; i++)
			{
				if (simulators[i].levelData.levelId == levelId)
				{
					freshUnlock = simulators[i];
					break;
				}
			}
		}

		// Outside a level the map is already showing, or a transition is running, so the popup
		// opens at once and no transition starts.
		if (state != GlobalState.Level)
		{
			if (levelId != null && freshUnlock != null)
			{
				ShowPregamePopup(freshUnlock);
				freshUnlock = null;
			}
			return;
		}

		// The screenshot is taken under the level's levelId before the camera zooms out.
		cameraCapture.TakeHiResShot(activeSimulator.levelData.levelId);

		cameraZoom.ZoomOut(activeSimulator.levelData.introCameraPosition, activeSimulator.levelData.introCameraSize);

		state = GlobalState.TransitionToWorldMap;
		transitionFinished = false;

		canShow = false;

		UIManager.ShowUiElement("cloud", "worldmap");
	}

	/// <summary>
	/// Slot selectors stay visible while the upgrade menu is open. The tower preview visuals are
	/// destroyed each time.
	/// </summary>
	public void HideTowersMenu()
	{
		if (!towerUpgradeVisible) activeSimulator.GetLevelController().HideTowerSlotSelectors();
		Destroy(gameplayUI.towersMenu.GetComponent<TowersMenuController>().visuals);
		towersMenuVisible = false;
	}

	public void HideTowerUpgradeMenu()
	{
		towerUpgradeVisible = false;
		if (!towersMenuVisible) activeSimulator.GetLevelController().HideTowerSlotSelectors();
		foreach (var towerController in Singleton<GlobalManager>.Instance.activeSimulator.GetTowerControllers()) towerController.SetDrawRange(false);
	}

	/// <summary>
	/// In the tutorial, the menu opens only at the TapTowerSlot step, which it advances to
	/// SelectTower. The list is rebuilt from the level's tower prefabs each time.
	/// </summary>
	public void ShowTowersMenu(TowerSlot slot)
	{
		UIManager.Soundy.PlaySound("TowerSelect");
		if (IsTutorial())
		{
			if (GetTutorialStep() != TutorialStep.TapTowerSlot)
			{
				return;
			}
			TriggerTutorialStep(TutorialStep.SelectTower);
		}
		towersMenuVisible = true;
		gameplayUI.towerUpgrade.Hide();
		gameplayUI.towersMenu.GetComponent<TowersMenuController>().ClearContent();
		gameplayUI.towersMenu.GetComponent<TowersMenuController>().slot = slot;
		for (int i = 0; i < activeSimulator.towerCollection.towerPrefabs.Count; i++)
		{
			gameplayUI.towersMenu.GetComponent<TowersMenuController>().AddTower(activeSimulator.towerCollection.towerPrefabs[i].GetComponent<TowerController>().id);
		}
		gameplayUI.towersMenu.Show();
	}

	/// <summary>
	/// Shows the selected tower's range and zooms out so the range circle fits on screen.
	/// </summary>
	public void ShowTowersUpgradeMenu(TowerData tower)
	{
		UIManager.Soundy.PlaySound("TowerSelect");
		towerUpgradeVisible = true;
		gameplayUI.towerUpgrade.GetComponent<TowerUpgradeController>().SetTowerData(tower);
		gameplayUI.towersMenu.Hide();
		gameplayUI.towerUpgrade.Show();
		tower.towerVisuals.GetComponent<TowerController>().SetDrawRange(true, tower.range);
		cameraZoom.ZoomOut(activeSimulator.levelData.introCameraPosition, activeSimulator.levelData.introCameraSize);
	}

	

	public void RestartActiveSimulator()
	{
		if (activeSimulator != null)
		{
			activeSimulator.RestartWave();
		}
	}

	public void StartNextWave()
	{
		if (activeSimulator != null)
		{
			activeSimulator.StartWave(activeSimulator.CurrentWave);
		}
	}

	/// <summary>
	/// Both result popups also close the tower menus.
	/// </summary>
	public void ShowWaveFailed(int waveNum)
	{
		gameplayUI.waveFailedPopup.GetComponent<WaveFailedController>().Init(activeSimulator, 10f);
		gameplayUI.waveFailedPopup.Show();
		gameplayUI.towersMenu.Hide();
		gameplayUI.towerUpgrade.Hide();
	}

	/// <summary>
	/// A wave in which the boss spawned uses the boss popup. Otherwise waveNum - 1 is passed, for
	/// example 4 when waveNum is 5.
	/// </summary>
	public void ShowWaveCompleted(int waveNum)
	{
		if (activeSimulator.WaveStats.bossSpawned)
		{
			gameplayUI.bossWaveComplete.GetComponent<BossWaveCompleteController>().Init(10f);
			gameplayUI.bossWaveComplete.Show();
		}
		else
		{
			gameplayUI.waveCompletedPopup.GetComponent<WaveCompleteController>().Init(waveNum - 1, 10f);
			gameplayUI.waveCompletedPopup.Show();
		}
		gameplayUI.towersMenu.Hide();
		gameplayUI.towerUpgrade.Hide();
	}

	/// <summary>
	/// A failure in a background level restarts that wave at once; only the level on screen shows
	/// the failure popup.
	/// </summary>
	public void WaveFailed(GameplaySimulator simulator)
	{
		if (simulator == activeSimulator)
		{
			ShowWaveFailed(activeSimulator.CurrentWave);
			UIManager.Soundy.PlaySound("WaveFailed");
		}
		else
		{
			simulator.RestartWave();
		}
	}

	public void EnemySpawned(EnemyData enemy)
	{

	}

	/// <summary>
	/// Two tutorial steps depend on kills. The FinishWave text is singular when numKilled is one
	/// short of killsRequired. Random.Range with ints excludes the maximum, so the sound is
	/// EnemyKill1 to EnemyKill4.
	/// </summary>
	public void EnemyKilled(EnemyData enemy, GameplaySimulator sim)
	{
		if (GetTutorialStep() == TutorialStep.TapSnailiens)
		{
			TriggerTutorialStep(TutorialStep.GatherCoins);
		}

		if (GetTutorialStep() == TutorialStep.FinishWave)
		{
			gameplayUI.kyle7Text.text = "Crush " + activeSimulator.GetLevelController().objectiveText.text + " more Snailien" + (activeSimulator.WaveStats.numKilled == (activeSimulator.Wave.killsRequired - 1) ? "" : "s") + " to complete the wave";
		}
		if (sim == activeSimulator && activeSimulator != null)
		{
			UIManager.Soundy.PlaySound("EnemyKill" + UnityEngine.Random.Range(1, 5));
		}
	}

	/// <summary>
	/// Reports every completed wave. On screen it plays a sound, can end the tutorial and shows the
	/// popup. A background level is paid at once instead, then the game saves.
	/// </summary>
	public void WaveCompleted(GameplaySimulator simulator)
	{
		Singleton<PlayfabManager>.Instance.SubmitLevelScore(simulator.levelData.levelId, simulator.CurrentWave);

		if (simulator == activeSimulator)
		{
			UIManager.Soundy.PlaySound("WaveComplete" + UnityEngine.Random.Range(1, 3));
			if (IsTutorial())
			{
				if (GetTutorialStep() == TutorialStep.FinishWave)
				{
					TriggerTutorialStep(TutorialStep.Complete);
				}
			}
			ShowWaveCompleted(activeSimulator.CurrentWave);
			if (activeSimulator.Wave.type == WaveRule.WaveType.Boss)
				gameplayUI.SetWaveNumber(activeSimulator.WaveStats.bossName);
			else
				gameplayUI.SetWaveNumber("Wave " + activeSimulator.CurrentWave);
		}
		else
		{
			// The multiplier is a percentage. An active WaveReward bonus worth 50 makes it 150, so
			// a reward of 200 coins becomes 300.
			int multiplier = 100;
			if (simulator.bonusManager.HasActiveBonus(LevelBonusId.WaveReward))
			{
				multiplier += GlobalManager.Instance.settings.bonuses.GetTemplateById(LevelBonusId.WaveReward).value;
			}

			if (simulator.WaveStats.bossSpawned)
			{
				// A background boss wave pays rubies instead of coins, with the same percentage
				// and integer division.
				GlobalManager.Instance.AddRubies((GlobalManager.Instance.settings.bossRubyReward * multiplier) / 100);
			}
			else
			{
				simulator.AddCoins((simulator.WaveStats.reward * multiplier) / 100);
			}
		}

		Save();
	}

	/// <summary>
	/// Only the level on screen changes music and the wave label.
	/// </summary>
	public void WaveStarted(GameplaySimulator simulator)
	{
		if (simulator == activeSimulator)
		{
			Singleton<MusicManager>.Instance.PlayGameMusic(false);
			if (activeSimulator.Wave.type == WaveRule.WaveType.Boss)
				gameplayUI.SetWaveNumber(activeSimulator.WaveStats.bossName);
			else
				gameplayUI.SetWaveNumber("Wave " + activeSimulator.CurrentWave);
		}
	}

	/// <summary>
	/// Scales idle income by the upgrade percentage once the upgrade level is 0 or more. With a
	/// multiplier of 25, 1000 becomes 1250, and BigInteger division drops any remainder.
	/// </summary>
	public void IdleIncome(BigInteger income, GameplaySimulator simulator)
	{
		if (Singleton<UpgradesManager>.Instance.idleIncomeLevel > -1)
		{
			income = income * (100 + Singleton<UpgradesManager>.Instance.GetIdleIncomeMultiplier()) / 100;
		}

		simulator.AddCoins(income);

		if (activeSimulator != null)
		{
			gameplayUI.coins.GetComponent<IdleIncomeController>().incomeText.SetNumber(activeSimulator.GetCoins());
		}
	}

	/// <summary>
	/// Refreshes the coin counter and the menus' affordability. In the GatherCoins tutorial step it
	/// advances once coins reach the TankTurret price.
	/// </summary>
	public void OnCoinsChanged()
	{
		if (activeSimulator != null)
		{
			gameplayUI.coins.GetComponent<IdleIncomeController>().incomeText.SetNumber(activeSimulator.GetCoins());

			if (IsTutorial())
			{
				if (GetTutorialStep() == TutorialStep.GatherCoins)
				{
					if (activeSimulator.GetCoins() >= activeSimulator.pricingData.GetPriceOfTower(TowerId.TankTurret))
					{
						TriggerTutorialStep(TutorialStep.TapTowerSlot);
					}
				}
			}

			gameplayUI.towersMenu.GetComponent<TowersMenuController>().CheckCoins();
			gameplayUI.towerUpgrade.GetComponent<TowerUpgradeController>().CheckCoins();
		}
	}

	/// <summary>
	/// Only the active level stops; background simulators keep running.
	/// </summary>
	public void PauseActiveSimulator()
	{
		pauseActiveSimulator = true;
		cameraZoom.ZoomOut(activeSimulator.levelData.introCameraPosition, activeSimulator.levelData.introCameraSize);
	}

	/// <summary>
	/// The camera stays zoomed out while the upgrade menu shows a tower's range.
	/// </summary>
	public void ResumeActiveSimulator()
	{
		pauseActiveSimulator = false;
		// don't zoom in if tower upgrade menu is visible
		if (gameplayUI.towerUpgrade.isVisible)
		{
			return;
		}
		cameraZoom.ZoomIn(activeSimulator.levelData.cameraPosition, activeSimulator.levelData.cameraSize);
	}

	/// <summary>
	/// An intro size of 0 or less leaves the camera where it is.
	/// </summary>
	public void SetCameraIntroSize()
	{
		if (activeSimulator.levelData.introCameraSize > 0f)
		{
			Camera.main.orthographicSize = activeSimulator.levelData.introCameraSize;
			Camera.main.transform.position = activeSimulator.levelData.introCameraPosition;
		}
	}

	/// <summary>
	/// Pays offline earnings, skipping them during the tutorial. After an absence longer than
	/// minSecondsForIdleIncomePopup, levels with positive income go to the popup, and this branch
	/// does not add them itself. After a shorter absence, the income is added silently.
	/// </summary>
	private void CheckIdleIncome()
	{
		if (gameSaveData == null) return;

		if (IsTutorial()) return;

		if ((System.DateTime.Now - gameSaveData.lastPlayTimestamp).TotalSeconds > settings.minSecondsForIdleIncomePopup)
		{
			List<IdleIncomeData> levelIncome = new List<IdleIncomeData>();

			for (int i = 0; i < simulators.Count; i++)
			{
				IdleIncomeData data = new IdleIncomeData();
				data.simulator = simulators[i];
				data.income = simulators[i].CheckIdleIncome();
				if (Singleton<UpgradesManager>.Instance.idleIncomeLevel > -1)
				{
					data.income = data.income * (100 + Singleton<UpgradesManager>.Instance.GetIdleIncomeMultiplier()) / 100;
				}
				if (data.income > 0)
				{
					levelIncome.Add(data);
				}
			}

			gameplayUI.idleIncomePopup.GetComponent<IdleIncomeMenu>().Init(levelIncome);
			gameplayUI.idleIncomePopup.Canvas.enabled = true;
			gameplayUI.idleIncomePopup.Show();
		}
		else
		{
			for (int i = 0; i < simulators.Count; i++)
			{
				var income = simulators[i].CheckIdleIncome();
				if (Singleton<UpgradesManager>.Instance.idleIncomeLevel > -1)
				{
					income = income * (100 + Singleton<UpgradesManager>.Instance.GetIdleIncomeMultiplier()) / 100;
				}
				simulators[i].AddCoins(income);
			}
		}
	}

	public void HideIdleIncome()
	{
		gameplayUI.idleIncomePopup.Hide();
	}

	/// <summary>
	/// One crown per boss, plus the MoreCrowns booster value truncated to int, so a value of 2
	/// gives 3.
	/// </summary>
	public void BossKilled(GameplaySimulator simulator)
	{
		int crowns = 1;
		if (Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.MoreCrowns))
		{
			crowns += (int)Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.MoreCrowns);
		}
		AddCrowns(crowns);
	}

	public void OpenQuests()
	{
		gameplayUI.quests.Show();
		// The quests panel is filled from the active level, so it is meant for use inside a level.
		gameplayUI.quests.GetComponent<QuestsUiController>().Init(activeSimulator);
	}

	public void HideQuests()
	{
		gameplayUI.quests.Hide();
	}

	public void OpenPrivacyPolicy()
	{
		Application.OpenURL("https://privacy-policy.example/privacy-notice");
	}

	public void CloseSettings()
	{
		gameplayUI.settingsMenu.Hide();
	}

	public void OpenProfile()
	{
		gameplayUI.profile.Show();
	}

	public void CloseProfile()
	{
		gameplayUI.profile.Hide();
	}

	public void OpenSettings()
	{
		gameplayUI.settingsMenu.Show();
	}

	public void OpenShop()
	{
		OpenShop(null);
	}

	/// <summary>
	/// Stored by OpenShop and fired once by CloseShop.
	/// </summary>
	Action closeShopCallback;
	/// <summary>
	/// The coin packs section appears only inside a level, because coins belong to a simulator.
	/// </summary>
	public void OpenShop(Action callback = null)
	{
		gameplayUI.shop.GetComponent<ShopController>().coinsSection.SetActive(activeSimulator != null);
		if (activeSimulator != null)
		{
			gameplayUI.shop.GetComponent<ShopController>().UpdateCoinPacksUI(activeSimulator);
		}
		gameplayUI.shop.Show();
		if (callback != null)
		{
			// A null callback keeps the previous close callback until the next CloseShop, which
			// fires it once and clears it.
			closeShopCallback = callback;
		}
	}

	public void CloseShop()
	{
		gameplayUI.shop.Hide();
		if (closeShopCallback != null)
		{
			closeShopCallback.Invoke();
			closeShopCallback = null;
		}
	}

	public void OpenUpgrades()
	{
		gameplayUI.upgrades.Show();
	}

	public void CloseUpgrades()
	{
		gameplayUI.upgrades.Hide();
	}

	public void OpenNotEnoughCoins()
	{
	}

	public void OpenNotEnoughRubies()
	{
	}

	/// <summary>
	/// Plays a cancel sound and shows the tapacitor widget at the tapped enemy's screen height,
	/// restarting its tweens. The one-time hint is recorded both in the field and in PlayerPrefs,
	/// then hidden after tapacitorTutorialHideTime.
	/// </summary>
	public void NoMoreTaps(EnemyData enemy)
	{
		UIManager.Soundy.PlaySound("Cancel");
		if (tutorialTapacitor == -1 && PlayerPrefs.GetInt("tutorialTapacitor", -1) == -1)
		{
			gameplayUI.tapacitorTutorial.SetActive(true);
			tutorialTapacitor = 1;
			PlayerPrefs.SetInt("tutorialTapacitor", 1);
			StartCoroutine(HideTapacitorTutorial(gameplayUI.tapacitorTutorialHideTime));
		}
		gameplayUI.tapacitor.SetActive(true);
		Vector3 position = gameplayUI.tapacitor.transform.position;
		// Only y changes; the widget keeps its x position and follows the enemy's height on
		// screen.
		position.y = Camera.main.WorldToScreenPoint(enemy.position).y;
		gameplayUI.tapacitor.transform.position = position;
		foreach (var tween in gameplayUI.tapacitor.GetComponentsInChildren<DOTweenAnimation>())
		{
			tween.DORestart();
		}
	}

	/// <summary>
	/// Waits the given time, then hides the one-time hint.
	/// </summary>
	public IEnumerator HideTapacitorTutorial(float hideTime)
	{
		yield return new WaitForSeconds(hideTime);
		gameplayUI.tapacitorTutorial.SetActive(false);
	}

	private void ResetGameSpeedIndicator()
	{
		gameplayUI.speedArrows[0].gameObject.SetActive(false);
		gameplayUI.speedArrows[1].gameObject.SetActive(false);
	}

	/// <summary>
	/// Random.Range(1, 7) gives EnemyHit1 to EnemyHit6. The number flashes red and the icon pulses
	/// to 1.2 times its size, each half taking 0.25 s and 0.1 s.
	/// </summary>
	public void EnemyTapped(EnemyData enemy)
	{
		UIManager.Soundy.PlaySound("EnemyHit" + UnityEngine.Random.Range(1, 7));
		
		gameplayUI.TapDamage.GetComponent<TapDamageController>().number.DOColor(Color.red, 0.25f).OnComplete(() => { gameplayUI.TapDamage.GetComponent<TapDamageController>().number.DOColor(Color.white, 0.25f); });
		gameplayUI.tapacitorIcon.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f).OnComplete(() => { gameplayUI.tapacitorIcon.DOScale(new Vector3(1, 1, 1), 0.1f); });
	}

	public void IncreaseGameSpeed()
	{
		if (activeSimulator != null)
		{
			activeSimulator.IncreaseGameplaySpeed();

			// Speed 1 shows no arrows, speed 2 shows the first arrow, and any other speed shows
			// both.
			gameplayUI.speedArrows[0].gameObject.SetActive(activeSimulator.GameplaySpeed == 1f ? false : activeSimulator.GameplaySpeed == 2f ? true : true);
			gameplayUI.speedArrows[1].gameObject.SetActive(activeSimulator.GameplaySpeed == 1f ? false : activeSimulator.GameplaySpeed == 2f ? false : true);
		}
	}

	/// <summary>
	/// Updates the counter, unlocks any newly reachable levels, refreshes every pin's lock visuals
	/// and reports the total to PlayFab.
	/// </summary>
	public void AddCrowns(int amount)
	{
		gameSaveData.crowns = gameSaveData.crowns + amount;
		gameplayUI.bossKills.text = gameSaveData.crowns.ToString();
		CheckLevelUnlock();
		UpdateCrownRequirements();
		Singleton<PlayfabManager>.Instance.SubmitCrowns();
	}

	/// <summary>
	/// Builds a simulator for each pin with no simulator whose crown requirement is now met, using
	/// the same fallbacks as LoadProgress. Load subscribed only the earlier simulators, so handlers
	/// are added here directly. Each unlock shows a toast that hides after
	/// levelUnlockToastDuration.
	/// </summary>
	private void CheckLevelUnlock()
	{
		for (int i = 0; i < progression.worlds.Count; i++)
		{
			if (worlds.Count == i) return; // don't have the ui for this world yet
			for (int j = 0; j < progression.worlds[i].levels.Count; j++)
			{
				if (worlds[i].levelPins.Count == j) return; // don't have the ui for this level yet

				bool levelUnlocked = worlds[i].levelPins[j].simulator == null && gameSaveData.crowns >= progression.worlds[i].levels[j].bossKillsRequired;
				if (levelUnlocked)
				{
					GameObject simulatorHolder = new GameObject();

					simulatorHolder.transform.SetParent(simulatorsParent.transform);
					simulatorHolder.name = "simulator " + (i + 1).ToString() + "-" + (j + 1).ToString();

					GameplaySimulator simulator = simulatorHolder.AddComponent<GameplaySimulator>();

					simulator.levelData = progression.worlds[i].levels[j].level;
					simulator.shortName = (i + 1).ToString() + "-" + (j + 1).ToString();

					simulator.gameplayData = progression.worlds[i].levels[j].gameplayData;
					if (simulator.gameplayData == null)
					{
						simulator.gameplayData = progression.worlds[i].defaultGameplayData;
					}
					if (simulator.gameplayData == null)
					{
						simulator.gameplayData = progression.defaultGameplayData;
					}

					simulator.enemyCollection = progression.worlds[i].levels[j].enemyCollection;
					if (simulator.enemyCollection == null)
					{
						simulator.enemyCollection = progression.worlds[i].defaultEnemyCollection;
					}
					if (simulator.enemyCollection == null)
					{
						simulator.enemyCollection = progression.defaultEnemyCollection;
					}

					simulator.towerCollection = progression.worlds[i].levels[j].towerCollection;
					if (simulator.towerCollection == null)
					{
						simulator.towerCollection = progression.worlds[i].defaultTowerCollection;
					}
					if (simulator.towerCollection == null)
					{
						simulator.towerCollection = progression.defaultTowerCollection;
					}

					simulator.projectileCollection = progression.worlds[i].levels[j].projectileCollection;
					if (simulator.projectileCollection == null)
					{
						simulator.projectileCollection = progression.worlds[i].defaultProjectileCollection;
					}
					if (simulator.projectileCollection == null)
					{
						simulator.projectileCollection = progression.defaultProjectileCollection;
					}

					simulator.visualsCollection = progression.worlds[i].levels[j].visualsCollection;
					if (simulator.visualsCollection == null)
					{
						simulator.visualsCollection = progression.worlds[i].defaultVisualsCollection;
					}
					if (simulator.visualsCollection == null)
					{
						simulator.visualsCollection = progression.defaultVisualsCollection;
					}

					simulator.wavesData = progression.worlds[i].levels[j].waveData;
					if (simulator.wavesData == null)
					{
						simulator.wavesData = progression.worlds[i].defaultWaveData;
					}
					if (simulator.wavesData == null)
					{
						simulator.wavesData = progression.defaultWaveData;
					}

					simulator.pricingData = progression.worlds[i].levels[j].pricingData;
					if (simulator.pricingData == null)
					{
						simulator.pricingData = progression.worlds[i].defaultPricingData;
					}
					if (simulator.pricingData == null)
					{
						simulator.pricingData = progression.defaultPricingData;
					}

					simulator.tapDamageProperties = progression.worlds[i].levels[j].tapDamageProperties;
					if (simulator.tapDamageProperties == null)
					{
						simulator.tapDamageProperties = progression.worlds[i].defaultTapDamageProperties;
					}
					if (simulator.tapDamageProperties == null)
					{
						simulator.tapDamageProperties = progression.defaultTapDamageProperties;
					}

					simulator.Init(gameSaveData.GetLevelSaveData(simulator.levelData.levelId));

					simulators.Add(simulator);

					simulator.OnWaveFailed.AddListener(WaveFailed);

					simulator.OnEnemySpawned.AddListener(EnemySpawned);

					simulator.OnEnemyKilled.AddListener(EnemyKilled);

					simulator.OnWaveCompleted.AddListener(WaveCompleted);

					simulator.OnWaveStarted.AddListener(WaveStarted);

					simulator.OnIdleIncome.AddListener(IdleIncome);

					simulator.OnCoinsChanged.AddListener(OnCoinsChanged);

					simulator.mapDisplayName = (i + 1).ToString() + "-" + (j + 1).ToString();
					worlds[i].levelPins[j].levelName.text = (i + 1).ToString() + "-" + (j + 1).ToString();
					worlds[i].levelPins[j].Init(simulator);
					worlds[i].levelPins[j].showData = false;
					// Removing listeners drops the locked-pin handler set by LoadProgress before
					// the level's own handler is added.
					worlds[i].levelPins[j].GetComponent<UIButton>().OnPointerDown.RemoveAllListeners();
					worlds[i].levelPins[j].GetComponent<UIButton>().OnPointerDown.AddListener(() => { ShowPregamePopup(simulator); });

					gameplayUI.levelUnlock.Show();

					Invoke("HideLevelUnlockToast", settings.levelUnlockToastDuration);
				}
			}
		}
	}

	/// <summary>
	/// Also closes the wave complete popup, since unlocks come from crowns earned at the end of a
	/// wave.
	/// </summary>
	public void HideLevelUnlockToast()
	{
		gameplayUI.levelUnlock.Hide();
		gameplayUI.waveCompletedPopup.Hide(true);
	}

	/// <summary>
	/// Recomputes every pin's locked or unlocked visuals from the crown count alone. The "Get" text
	/// can go negative, but its object is then inactive.
	/// </summary>
	private void UpdateCrownRequirements()
	{
		for (int i = 0; i < progression.worlds.Count; i++)
		{
			if (worlds.Count == i) return; // don't have the ui for this world yet
			for (int j = 0; j < progression.worlds[i].levels.Count; j++)
			{
				if (worlds[i].levelPins.Count == j) return; // don't have the ui for this level yet
				bool levelUnlocked = gameSaveData.crowns >= progression.worlds[i].levels[j].bossKillsRequired;
				worlds[i].levelPins[j].enabledObj.SetActive(levelUnlocked);
				worlds[i].levelPins[j].disabledObj.SetActive(!levelUnlocked);
				worlds[i].levelPins[j].disabledCrowns.text = "Get " + (progression.worlds[i].levels[j].bossKillsRequired - gameSaveData.crowns).ToString();
				worlds[i].levelPins[j].disabledLevelName.text = (i + 1).ToString() + "-" + (j + 1).ToString();
				worlds[i].levelPins[j].levelName.text = (i + 1).ToString() + "-" + (j + 1).ToString();
			}
		}
	}

	/// <summary>
	/// CancelInvoke restarts the 5-second hide timer on each call.
	/// </summary>
	public void ShowCrownsTooltip()
	{
		CancelInvoke("HideCrownsTooltip");
		gameplayUI.crownsTooltip.SetActive(true);
		gameplayUI.crownsTooltip.GetComponent<UIElement>().Show();
		Invoke("HideCrownsTooltip", 5f);
	}

	public void HideCrownsTooltip()
	{
		gameplayUI.crownsTooltip.GetComponent<UIElement>().Hide();
	}

	/// <summary>
	/// In-level debug entries are shown only when a level is active.
	/// </summary>
	public void ShowDebugMenu()
	{
		for (int i = 0; i < gameplayUI.ingameDebug.Count; i++)
		{
			gameplayUI.ingameDebug[i].SetActive(activeSimulator != null);
		}
		gameplayUI.debug.Show(true);
	}

	/// <summary>
	/// Fills the first quest that is still below its requirement[2] value, then refreshes the quest
	/// notification.
	/// </summary>
	public void CompleteQuest()
	{
		if (activeSimulator != null)
		{
			for (int i = 0; i < activeSimulator.questManager.activeQuests.Count; i++)
			{
				if (activeSimulator.questManager.activeQuests[i].currentValue < activeSimulator.questManager.activeQuests[i].template.requirement[2])
				{
					activeSimulator.questManager.activeQuests[i].currentValue = activeSimulator.questManager.activeQuests[i].template.requirement[2];
					break;
				}
			}
			activeSimulator.questManager.UpdateNotification();
			UIManager.Soundy.PlaySound("CompleteQuest");
		}
	}

	/// <summary>
	/// Debug helper that grants the active level 1,000,000 coins.
	/// </summary>
	public void AddCoins()
	{
		if (activeSimulator != null)
		{
			activeSimulator.AddCoins(1000000);
		}
	}

	public void WinWave()
	{
		if (activeSimulator != null)
		{
			activeSimulator.WaveCompleted();
		}
	}

	/// <summary>
	/// Clears active bonuses in every simulator.
	/// </summary>
	public void RemoveBonuses()
	{
		for (int i = 0; i < simulators.Count; i++)
		{
			simulators[i].bonusManager.activeBonuses.Clear();
		}
	}

	/// <summary>
	/// Starts the first level's wave 1 again and opens it directly with the tutorial reset.
	/// </summary>
	public void ResetTutorial()
	{
		gameSaveData.tutorialStep = (int)TutorialStep.TheyBeComing;
		simulators[0].StartWave(1);
		ShowLevel(simulators[0]);
	}

	/// <summary>
	/// GoToWorldMap saves, so the Complete step is written to PlayerPrefs and PlayFab.
	/// </summary>
	public void FinishTutorial()
	{
		gameSaveData.tutorialStep = (int)TutorialStep.Complete;
		GoToWorldMap();
	}
}
