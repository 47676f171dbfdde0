/*
 * Offers a coin reward on a cooldown whose start time is saved in PlayerPrefs under upgradeName.
 * Start works out the reward from the current wave's per-enemy reward and then checks
 * availability. Update re-checks every frame, toggling the ad button and showing a countdown.
 * Consume grants the coins, saves the current time and hides the offer until the timeout passes.
 * When the app pauses, it can schedule an Android local notification for the end of the cooldown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;
using Assets.SimpleAndroidNotifications;

public class FreeCoinsController : MonoBehaviour 
{
	public long numKillsReward;

	public string upgradeName;
	public long upgradeTimeout;
	public TextMeshProUGUI timerText;
	public TextMeshProUGUI rewardVal;
	public GameObject adUpgradeObj;

    public Button adButton;

	public UnityEvent OnConsume;

	private bool available = false;

	private GameManager gameManager;
    
    private BigInteger reward;
      
    public bool localNotification;
    public string notificationTitle;
    public string notificationMessage;
	// Use this for initialization
	void Start () 
    {
        gameManager = FindObjectOfType<GameManager>();
        
        RefreshCoinsText();
		CheckAvailable();
	}
    
    public void RefreshCoinsText()
    {
        BigInteger gameCoinReward = gameManager.waveInfo.enemyReward;
        // The reward is numKillsReward kills' worth of coins; for example, 20 kills at 5 coins
        // each gives 100.
        reward = (BigInteger)numKillsReward * gameCoinReward;
        rewardVal.text = Utils.GetFormattedCost(reward);
    }

    public void UpdateTowerButtons()
    {
        TowerButtonController[] towerButtons = GameObject.FindObjectsOfType<TowerButtonController>();
        if(towerButtons != null)
        {
            foreach(TowerButtonController towerButton in towerButtons)
            {
                towerButton.UpdateDisabled();
            }
        }
    }

	void Update()
	{
		CheckAvailable();
	}

	public void CheckAvailable()
	{
        // Once available, the offer is only kept shown and the saved time is not read again, so
        // prevAvailable below is always false.
        if (!available)
        {
            Hide();
        }
        else
        {
            Show();
            return;
        }

		bool prevAvailable = available;
		string savedTime = PlayerPrefs.GetString(upgradeName, string.Empty);

		// An empty saved time means the reward has never been consumed, and that counts as
		// available.
		if(savedTime != string.Empty)
		{
			DateTime time = DateTime.Parse(savedTime);
			// Seconds are counted from the saved consume time; for example, consumed 90 s ago with
			// a 60 s timeout means the cooldown is over.
			bool cooldownOver = (DateTime.Now - time).TotalSeconds > upgradeTimeout;

			if(cooldownOver)
			{	
				available = true;
			}
			else
			{
				available = false;
				// This is the remaining time until the cooldown ends; with more than one whole
				// hour left it is shown as hours and minutes, otherwise as minutes and seconds.
				TimeSpan timeRemaining = time.AddSeconds(upgradeTimeout) - DateTime.Now;

				//2h15m, 12m31s... etc
				if(timeRemaining.Hours > 1)
				{
					timerText.text = timeRemaining.Hours.ToString()+"h"+timeRemaining.Minutes.ToString()+"m";
				}
				else{
					timerText.text = timeRemaining.Minutes.ToString()+"m"+timeRemaining.Seconds.ToString()+"s";
				}

			}	
		}
		else
		{
			available = true;
		}

		if(available)
		{
			timerText.text = string.Empty;
		}

		// Show runs on the frame in which the cooldown ends.
		if(!prevAvailable && available)
		{
			Show();
		}
	}

	public void Consume()
	{
		available = false;
		// The time is written with DateTime.ToString and read back with DateTime.Parse in
		// CheckAvailable.
		PlayerPrefs.SetString(upgradeName, DateTime.Now.ToString());

		// The reward paid is the one last computed by RefreshCoinsText; it is not recomputed here.
		PlayerData.Instance.Coins += reward;

		OnConsume.Invoke();
		Hide();
	}

	public void Show()
	{
        timerText.text = string.Empty;
        
		adButton.interactable = true;
		adUpgradeObj.SetActive(true);
	}

	public void Hide(bool force=false)
	{
	    adButton.interactable = false;
	    
	    adUpgradeObj.SetActive(false);
	}
    
    void OnApplicationPause(bool pauseStatus)
    {
        if(!localNotification)
            return;
            
        // Pending notifications are cleared on both pause and resume; a new one is scheduled only
        // when the app pauses during the cooldown.
        CheckForLocalNotifications();
        
        if (pauseStatus)
        {
            if(available)
                return;

			string savedTime = PlayerPrefs.GetString(upgradeName, string.Empty);
            
            if(savedTime != string.Empty)
            {
                DateTime time = DateTime.Parse(savedTime);
                TimeSpan timeRemaining = time.AddSeconds(upgradeTimeout) - DateTime.Now;
                

                // Delay is the time left in the cooldown; the random Id is not saved anywhere.
                NotificationParams notificationParams = new NotificationParams
                {
                    Id = UnityEngine.Random.Range(0, int.MaxValue),
                    Delay = timeRemaining,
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
        // This cancels every notification scheduled through NotificationManager, not just this
        // controller's.
        NotificationManager.CancelAll();
    }
}
