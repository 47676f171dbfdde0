/*
 * Drives a map pin for one GameplaySimulator. Start subscribes to the simulator's events and fills
 * in the wave number and coins. Update refills the idle-income bar each frame, and kill events
 * tween the wave bar while the simulator runs headless. The map picture comes from a saved PNG,
 * falling back to a bundled resource. After a wave completes, the pin waits five seconds and
 * starts the next wave, but only for a simulator that is not the active one.
 */
using DG.Tweening;
using System;
using System.IO;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelPin : MonoBehaviour
{

    public GameplaySimulator simulator;
    public Image waveProgress;
    public Image incomeProgress;
    public TextMeshProUGUI waveNumberText;
    public TextMeshProUGUI incomeText;
    public GameObject fail;
    public GameObject complete;
    public Image map;
    public TextMeshProUGUI mapName;
    Sequence tweenProgress;
    // Start is called before the first frame update
    protected void Start()
    {
        // Without a simulator the pin subscribes to nothing, and its UI keeps its editor values.
        if (simulator == null) return;
        simulator.OnEnemyKilled.AddListener(EnemyKilled);
        simulator.OnWaveFailed.AddListener(WaveFailed);
        simulator.OnWaveCompleted.AddListener(WaveCompleted);
        simulator.OnWaveStarted.AddListener(WaveStarted);
        simulator.OnIdleIncome.AddListener(OnIdleIncome);
        simulator.OnCoinsChanged.AddListener(OnCoinsChanged);

        waveNumberText.text = simulator.CurrentWave.ToString();
        waveProgress.fillAmount = 0f;

        incomeText.SetNumber(simulator.GetCoins());

        UpdateMapSprite();
    }

    public void UpdateMapSprite()
    {
        // A PNG saved by level id under the persistent data path takes priority over the bundled
        // image in Resources/SavedMapPng.
        var mapTexture = LoadTexture(Application.persistentDataPath + "/" + simulator.levelData.levelId + ".png");

        if (mapTexture == null)
        {
            mapTexture = Resources.Load<Texture2D>("SavedMapPng/" + simulator.levelData.levelId);
        }


        if (mapTexture != null)
        {
            // The sprite covers the whole texture, with a bottom-left pivot and 100 pixels per
            // unit.
            map.sprite = Sprite.Create(mapTexture, new Rect(0.0f, 0.0f, mapTexture.width, mapTexture.height), new Vector2(0.0f, 0.0f), 100.0f);
        }

    }

    public Texture2D LoadTexture(string FilePath)

    {
        // Load a PNG or JPG file from disk to a Texture2D

        // Returns null if load fails
        if (File.Exists(FilePath))
        {
            var FileData = File.ReadAllBytes(FilePath);
            var Tex2D = new Texture2D(2, 2);

            if (Tex2D.LoadImage(FileData))           // Load the imagedata into the texture (size is set automatically)

                return Tex2D;                 // If data = readable -> return texture

        }

        return null;                     // Return null if load failed

    }

    public void WaveFailed(GameplaySimulator simulator)
    {
    }


    public void HideFailUI()
    {
    }

    public void HideWinUI()
    {
    }
    public void Restart()
    {
        HideFailUI();
        // Only a background simulator in the failed state restarts here; the active simulator is
        // left untouched.
        if (simulator != Singleton<GlobalManager>.Instance.activeSimulator && simulator._simulatorState == SimulatorState.WaveFailed)
        {
            simulator.RestartWave();
        }
    }

    public void StartNext()
    {
        HideWinUI();
        if (simulator != Singleton<GlobalManager>.Instance.activeSimulator && simulator._simulatorState == SimulatorState.WaveCompleted)
        {
            simulator.StartWave(simulator.CurrentWave);
        }

    }

    public void OnIdleIncome(BigInteger income, GameplaySimulator simulator)
    {
    }

    public void WaveCompleted(GameplaySimulator simulator)
    {

        // Invoke finds StartNext by its name string, so renaming that method stops this call
        // without a compile error.
        Invoke("StartNext", 5f);
    }

    public void EnemyKilled(EnemyData enemy, GameplaySimulator sim)
    {
        UpdateProgress();
    }

    public void UpdateProgress()
    {
        if (simulator == null) return;
        // Only headless simulators that are still playing move the bar. For example, 6 of 20
        // required kills tweens the fill toward 0.3 over half a second.
        if (simulator.renderingState == SimulatorRenderingState.Headless && simulator._simulatorState == SimulatorState.WavePlaying)
        {
            float target = (float)simulator.WaveStats.numKilled / simulator.Wave.killsRequired;
            DOTween.To(() => waveProgress.fillAmount, x => waveProgress.fillAmount = x, target, 0.5f);
        }
    }
    public void Show()
    {
        Singleton<GlobalManager>.Instance.ShowLevel(simulator);
    }

    // Update is called once per frame
    void Update()
    {
        if (simulator == null) return;
        UpdateIdleIncome();
    }

    void UpdateIdleIncome()
    {
        // The fill is one minus the share of the collect period still remaining. With 30 of 120
        // seconds left, 0.25 becomes 0.75. Once the timestamp has passed, the value clamps to 1.
        float progress = (float)(simulator.GetCollectTimestamp() - DateTime.Now).TotalSeconds / simulator.GetSecondsToCollect();
        progress = Mathf.Clamp01(1 - progress);
        incomeProgress.fillAmount = progress;
    }

    public void OnCoinsChanged()
    {
        incomeText.SetNumber(simulator.GetCoins());
    }

    public void WaveStarted(GameplaySimulator sim)
    {
        // This reads the pin's own simulator field, not the sim argument.
        waveNumberText.text = simulator.CurrentWave.ToString();
        waveProgress.fillAmount = 0f;
        incomeText.SetNumber(simulator.GetCoins());

    }
}
