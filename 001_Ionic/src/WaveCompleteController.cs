/*
 * Runs the wave-completed popup for the active simulator. Init works out the reward: rubies if a
 * boss spawned, otherwise the wave's coin reward, scaled by any WaveReward bonus and MoreReward
 * booster. Update shrinks a mask and counts down, hiding the popup when the timer runs out. Hide
 * flies coins to the HUD, and OnHideComplete pays the reward times the ad multiplier and starts
 * the next wave. Watching an ad triples the payout.
 */
using System.Collections.Generic;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class WaveCompleteController : MonoBehaviour
{

    public TextMeshProUGUI title;
    public TextMeshProUGUI restartText;
    public RectMask2D rectMask;

    public GameObject doubleButton;
    public TextMeshProUGUI rewardValue;
    public Image rewardIcon;
    public Sprite coinSprite;
    public Sprite rubySprite;
    public GameObject crownContainer;
    public TextMeshProUGUI crownReward;

    private Vector2 _sizeDelta;
    private const string timerTextFirstPart = "Next wave starts in ";
    private float _timer;
    private float _totalTime;
    BigInteger reward;
    int waveNum = 0;
    int rewardMultiplier = 1;
    int bonusReward = 100;
    public void Init(int wave, float timeToRestart)
    {
        waveNum = wave;
        // bonusReward is a percentage reset to 100 on each Init. A WaveReward bonus of 50 makes it
        // 150, turning a 200 reward into 300.
        bonusReward = 100;
        if (Singleton<GlobalManager>.Instance.activeSimulator.bonusManager.HasActiveBonus(LevelBonusId.WaveReward)) 
        {
            bonusReward += Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.WaveReward).value;
        }
        
        if (Singleton<GlobalManager>.Instance.activeSimulator.WaveStats.bossSpawned)
        {
            rewardIcon.sprite = rubySprite;
            
            // Multiplying before dividing by 100 keeps small rewards from truncating to zero. For
            // example, 7 * 150 / 100 gives 10, while 7 / 100 * 150 would give 0.
            reward = Singleton<GlobalManager>.Instance.settings.bossRubyReward * bonusReward / 100;

            crownContainer.SetActive(true);
            crownReward.gameObject.SetActive(true);
            // The crown count is 1, or 1 plus the MoreCrowns value when that booster is active.
            crownReward.text = Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.MoreCrowns) ? (1 + Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.MoreCrowns)).ToString() : "1";

        }
        else
        {
            crownContainer.SetActive(false);
            crownReward.gameObject.SetActive(false);

            rewardIcon.sprite = coinSprite;
            reward = Singleton<GlobalManager>.Instance.activeSimulator.WaveStats.reward * bonusReward / 100;
        }

        if (Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.MoreReward))
        {
            // MoreReward adds its value as a percent on top, so with value 25 a reward of 400
            // becomes 500.
            reward += reward * Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.MoreReward) / 100;
        }
        rewardValue.SetNumber(reward);
        
        title.text = "Wave " + wave + " completed!";
        // The shown number is one above the timer, as in Update, so the final second reads 1
        // rather than 0.
        restartText.text = timerTextFirstPart + (timeToRestart + 1f).ToString() + "...";
        _timer = timeToRestart;
        _totalTime = timeToRestart;

        // The double button appears only while an ad is ready, and Update rechecks this throughout
        // the countdown.
        doubleButton.SetActive(Singleton<AdsManager>.Instance.IsAdReady());

        rewardMultiplier = 1;
    }

    /// <summary>
    /// The mask's full size is captured once here, and Update scales its width down from it.
    /// </summary>
    void Start() => _sizeDelta = rectMask.rectTransform.sizeDelta;

    private void Update()
    {
        if(_timer > 0)
        {
            doubleButton.SetActive(Singleton<AdsManager>.Instance.IsAdReady());
            _timer -= Time.deltaTime;
            // The width follows the remaining share of time, so 2.5 of 5 seconds leaves half the
            // width.
            rectMask.rectTransform.sizeDelta = new Vector2(_sizeDelta.x * Mathf.Clamp01(_timer / _totalTime), _sizeDelta.y);
            restartText.text = timerTextFirstPart + (_timer + 1f).ToString("F0") + "...";
            // This fires on the frame the timer drops below zero, and Hide then sets it to -1.
            if (_timer < 0) Hide();
        }
    }

    public void Hide()
    {
        // Setting -1 stops Update's countdown, so a button-driven Hide is not followed by a second
        // one from the timer.
        _timer = -1;
        Singleton<GlobalManager>.Instance.gameplayUI.waveCompletedPopup.Hide(false);
        Singleton<GlobalManager>.Instance.gameplayUI.coinSpawner.Spawn(Singleton<GlobalManager>.Instance.gameplayUI.topHud.transform, rewardIcon.transform.position, Singleton<GlobalManager>.Instance.gameplayUI.coinsImage.transform,0.05f);

    }

    public void OnHideComplete()
    {
        // The boss check reads WaveStats again at payout time, relying on it matching what Init
        // saw.
        if(Singleton<GlobalManager>.Instance.activeSimulator.WaveStats.bossSpawned)
        {
            // rewardMultiplier is 1 unless an ad completed, in which case it is 3.
            Singleton<GlobalManager>.Instance.AddRubies(reward * rewardMultiplier);
        }
        else
        {
            Singleton<GlobalManager>.Instance.activeSimulator.AddCoins(reward * rewardMultiplier);
        }
        Singleton<GlobalManager>.Instance.StartNextWave();
    }

    public void Double()
    {

        Singleton<AdsManager>.Instance.ShowAd(AdComplete, AdFailed);
    }

    public void AdComplete()
    {
        // Setting 3 before Hide makes the later OnHideComplete pay triple.
        rewardMultiplier = 3;
        Hide();
        AnalyticsEvent.Custom("adWatched", new Dictionary<string, object> { {"waveComplete", waveNum}, {"map",Singleton<GlobalManager>.Instance.activeSimulator.GetLevelController().levelId } });
    }

    public void AdFailed()
    {
        // A failed ad still closes the popup and pays the normal reward.
        rewardMultiplier = 1;
        Hide();
    }
}
