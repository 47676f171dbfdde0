/*
 * Runs a cooldown-gated rewarded-ad button that grants coins worth numKillsReward enemy kills.
 * Start finds the managers, computes the reward and checks availability, and Update repeats the
 * check every frame. Consume stores the current time in PlayerPrefs under upgradeName. The button
 * reappears once more than upgradeTimeout seconds have passed since then, and until that point the
 * timer text counts down. When the app is paused during a cooldown with localNotification set,
 * pending notifications are cancelled and a new one is scheduled for the moment the cooldown ends.
 */
using System;
using Assets.SimpleAndroidNotifications;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WatchAdForCoinsController : MonoBehaviour
{
    public long numKillsReward;
    public string upgradeName;
    public long upgradeTimeout;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI rewardVal;
    public GameObject adUpgradeObj;
    public Button adButton;
    public UnityEvent OnConsume;
    bool available;

    GameManager gameManager;
    Adsmanager adsManager;
    BigInteger reward;

    public bool localNotification;
    public string notificationTitle;
    public string notificationMessage;

    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        adsManager = FindObjectOfType<Adsmanager>();

        RefreshCoinsText();

        CheckAvailable();
    }

    public void RefreshCoinsText()
    {
        // With no wave info the reward is zero; e.g. 10 kills at 5 per enemy gives 50.
        BigInteger enemyReward = gameManager.waveInfo == null ? 0 : gameManager.waveInfo.enemyReward;
        reward = numKillsReward * enemyReward;
        rewardVal.text = Utils.GetFormattedCost(reward);
    }

    public void UpdateTowerButtons()
    {
        TowerButtonController[] towers = FindObjectsOfType<TowerButtonController>();

        if (towers != null)
        {
            foreach (TowerButtonController towerController in towers)
            {
                towerController.UpdateDisabled();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        CheckAvailable();
    }

    public void CheckAvailable()
    {
        // Once available, the method only keeps the button shown and skips the stored-time check;
        // only Consume sets available back to false.
        if (!available)
        {
            Hide();
        }
        else
        {
            Show();
            return;
        }

        // Kept so Show runs only when availability changes from false to true.
        bool originalAvailable = available;
        string lastTimeText = PlayerPrefs.GetString(upgradeName, string.Empty);

        // No stored time means the ad was never consumed, so it starts available.
        if (lastTimeText != string.Empty)
        {
            DateTime lastTime = DateTime.Parse(lastTimeText);

            // Example: upgradeTimeout 3600 and a consume 3700 seconds ago makes it available; 3500
            // seconds ago leaves 100 seconds on the timer.
            if ((DateTime.Now - lastTime).TotalSeconds > upgradeTimeout)
            {
                available = true;
            }
            else
            {
                available = false;
                TimeSpan timespan = lastTime.AddSeconds(upgradeTimeout) - DateTime.Now;
                // An hour or more shows hours and minutes, e.g. 1h5m; less shows minutes and
                // seconds, e.g. 4m9s.
                if (timespan.Hours >= 1)
                {
                    timerText.text = timespan.Hours.ToString() + "h" + timespan.Minutes.ToString() + "m";
                }
                else
                {
                    timerText.text = timespan.Minutes.ToString() + "m" + timespan.Seconds.ToString() + "s";
                }
            }
        }
        else
        {
            available = true;
        }


        if (available)
        {
            timerText.text = string.Empty;
        }

        if (originalAvailable == false && available == true)
        {
            Show();
        }
    }

    public void Consume()
    {
        available = false;

        // Saved as local-culture text; CheckAvailable and OnApplicationPause read it back with
        // DateTime.Parse.
        PlayerPrefs.SetString(upgradeName, DateTime.Now.ToString());

        adsManager.ShowCoinAd(reward);

        OnConsume.Invoke();

        Hide();
    }

    public void Show()
    {
        timerText.text = string.Empty;
        adButton.interactable = true;
        adUpgradeObj.SetActive(true);
    }

    public void Hide(bool force = false)
    {
        adButton.interactable = false;
        adUpgradeObj.SetActive(false);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!localNotification)
            return;

        // Cancels all pending notifications on both pause and resume, so returning to the app
        // drops any reminder and each pause schedules afresh.
        CheckForLocalNotifications();
        if (pauseStatus)
        {
            if (available)
                return;

            string lastTimeText = PlayerPrefs.GetString(upgradeName, string.Empty);
            if (lastTimeText != string.Empty)
            {
                DateTime lastTime = DateTime.Parse(lastTimeText);

                // The notification delay is whatever remains of the cooldown.
                var timespan = lastTime.AddSeconds(upgradeTimeout) - DateTime.Now;

                var notificationParams = new NotificationParams
                {
                    Id = UnityEngine.Random.Range(0, int.MaxValue),
                    Delay = timespan,
                    Title = notificationTitle,
                    Message = notificationMessage,
                    Ticker = "Ticker",
                    Sound = true,
                    Vibrate = false,
                    Light = true,
                    SmallIcon = NotificationIcon.Event,
                    SmallIconColor = new Color(0, 0.5f, 0),
                    LargeIcon = "app_icon"
                };

                NotificationManager.SendCustom(notificationParams);
            }
        }
    }

    private void CheckForLocalNotifications()
    {
        NotificationManager.CancelAll();
    }
}
