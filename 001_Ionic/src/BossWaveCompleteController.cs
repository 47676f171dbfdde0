/*
 * Shows the boss-wave reward panel. Init computes the ruby reward and crown text and starts a
 * restart countdown. Update counts down each frame and hides the panel at zero. OnHideComplete
 * pays the reward and starts the next wave. The reward is kept between Init and OnHideComplete, so
 * Init runs first each time the panel shows.
 */
using UnityEngine;
using TMPro;
using System.Numerics;

public class BossWaveCompleteController : MonoBehaviour
{
    public TextMeshProUGUI crowns;
    public TextMeshProUGUI rubies;
    public TextMeshProUGUI waveRestart;

    private int bonusReward = 100;

    private BigInteger reward;

    private const string timerTextFirstPart = "Next wave starts in ";

    void Start()
    {
        
    }

    /// <summary>
    /// Call before showing the panel. Rubies are paid only if a boss spawned; otherwise the reward
    /// is 0.
    /// </summary>
    public void Init(float timeToRestart)
    {
        // Reset every call so the bonus percentage and an earlier reward are never paid twice across waves.
        bonusReward = 100;
        reward = 0;
        if (Singleton<GlobalManager>.Instance.activeSimulator.bonusManager.HasActiveBonus(LevelBonusId.WaveReward))
        {
            bonusReward += Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.WaveReward).value;
        }

        if (Singleton<GlobalManager>.Instance.activeSimulator.WaveStats.bossSpawned)
        {
            // bonusReward is a percentage: a bossRubyReward of 50 with a 20-point wave bonus gives
            // 50 × 120 / 100 = 60.
            reward = Singleton<GlobalManager>.Instance.settings.bossRubyReward * bonusReward / 100;
            crowns.text = (Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.MoreCrowns)) ? (Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.MoreCrowns) + 1).ToString() : "1";
        }
        if (Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.MoreReward))
        {
            // The booster adds its value as a further percentage, so 25 turns 60 into 75. With no
            // boss the reward stays 0.
            reward += reward * Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.MoreReward) / 100;
        }
        rubies.SetNumber(reward);
        waveRestart.text = timerTextFirstPart + (timeToRestart + 1).ToString() + "...";
        _timer = timeToRestart;
        _totalTime = timeToRestart;
    }

    private float _timer;
    private float _totalTime;

    void Update()
    {
        if (_timer > 0)
        {
            _timer -= Time.deltaTime;
            // Rounds the remaining time after adding 1, so 2.4 seconds left reads 3.
            waveRestart.text = timerTextFirstPart + (_timer + 1).ToString("F0") + "...";
            if (_timer < 0)
            {
                Hide();
            }
        }
    }

    public void Hide()
    {
        // A negative timer keeps Update from counting down or hiding again.
        _timer = -1;
        Singleton<GlobalManager>.Instance.gameplayUI.bossWaveComplete.Hide();
        
    }

    public void OnHideComplete()
    {
        Singleton<GlobalManager>.Instance.AddRubies(reward);
        Singleton<GlobalManager>.Instance.StartNextWave();
    }
}
