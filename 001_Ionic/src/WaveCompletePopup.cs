/*
 * Shows the wave-complete reward popup with a countdown to the next wave. Init fills the texts and
 * icon and starts the timer. Update counts the timer down each frame, shrinks the mask while a
 * rewarded video is ready, and sends the WaveCompleteTimerExpired game event once the timer drops
 * below zero. DoubleDown and Collect end the countdown early by setting the timer to -1.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DoozyUI;
using UnityEngine.Advertisements;

public class WaveCompletePopup : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI reward;
    public Image rewardIcon;
    public Sprite gemSprite;
    public Sprite coinSprite;

    public TextMeshProUGUI timerText;
    public GameObject doubleDownButton;
    public RectMask2D rectMask;
    private Vector2 sizeDelta;

    private float timer;

    public const string timerTextFirstPart = "Next wave starts in ";
    private float totalTime;

    public void Start()
    {
        // Full mask size, captured once; the countdown scales its width from this.
        sizeDelta = rectMask.rectTransform.sizeDelta;
    }

    public void Init(string titleText, BigInteger rewardAmount, RewardType rewardType, int timeToHide)
    {
        title.text = titleText;
        reward.text = Utils.GetFormattedCost(rewardAmount);
        rewardIcon.sprite = rewardType == RewardType.Gem ? gemSprite : coinSprite;
        timerText.text = timerTextFirstPart + timeToHide.ToString() +"...";
        timer = timeToHide;

        totalTime = timeToHide;

        // The double-reward button is shown only while a rewardedVideo ad is ready; Update keeps
        // re-checking this.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            doubleDownButton.SetActive(true);
        }
        else
        {
            doubleDownButton.SetActive(false);
        }
    }

    void Update()
    {
        if (timer > 0)
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                doubleDownButton.SetActive(true);

                // Width follows the remaining fraction, e.g. 3 of 5 seconds left keeps 60 percent;
                // while no ad is ready the mask keeps its last width.
                rectMask.rectTransform.sizeDelta = new Vector2(sizeDelta.x * Mathf.Clamp01(timer / totalTime), sizeDelta.y);
            }
            else
            {
                doubleDownButton.SetActive(false);
            }

            timer -= Time.deltaTime;
            // F0 rounds, so 2.6 seconds shows as 3.
            timerText.text = timerTextFirstPart + timer.ToString("F0") + "...";

            if (timer < 0)
            {
                UIManager.SendGameEvent("WaveCompleteTimerExpired");
            }
        }
    }

    public void DoubleDown()
    {
        // A negative timer stops Update from counting or sending the event; unlike Collect, no
        // event is sent here.
        timer = -1;
        FindObjectOfType<Adsmanager>().ShowDoubleReward();
    }

    public void Collect()
    {
        timer = -1;
        UIManager.SendGameEvent("WaveCompleteTimerExpired");
    }

    [HideInInspector]
    public enum RewardType
    {
        Gem,
        Coins
    };
}
