/*
 * Gates an ad reward behind a cooldown. The time of the last use is stored in PlayerPrefs under
 * upgradeName, and every frame the code checks whether upgradeTimeout seconds have passed, showing
 * a countdown until they have. Consume records the time, shows the damage ad, raises OnConsume and
 * disables the button. When localNotification is set, pausing cancels all local notifications and,
 * if the cooldown is still running, schedules one for when it ends.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.SimpleAndroidNotifications;

public class TapDamageUpgradeController : MonoBehaviour
{
	public string upgradeName;
	public long upgradeTimeout;
	public TextMeshProUGUI timerText;
	public Button adButton;

	public UnityEvent OnConsume;
	
	private bool available;

	private GameManager gameManager;
	private Adsmanager adsManager;

	private long reward;
	
	public bool localNotification;
	public string notificationTitle;
	public string notificationMessage;

	private void Start()
	{
		gameManager = FindObjectOfType<GameManager>();
		adsManager = FindObjectOfType<Adsmanager>();

		CheckAvailable();
	}

	private void Update()
	{
		CheckAvailable();
	}

	public void CheckAvailable()
	{
		// Once available, each call just re-shows the button and returns without rereading the
		// stored time.
		if(!available)
		{
			Hide(false);
		}
		else
		{
			Show();
			return;
		}

		var wasAvailable = available;

		var lastVideoText = PlayerPrefs.GetString(upgradeName, string.Empty);
		if (lastVideoText != string.Empty)
		{			
			// This parses the string Consume wrote with DateTime.Now.ToString(), and both use the
			// current culture format.
			DateTime lastVideoTime = DateTime.Parse(lastVideoText);
			TimeSpan span = DateTime.Now - lastVideoTime;

			if(span.TotalSeconds > upgradeTimeout)
			{				
				available = true;
			}
			else
			{
				available = false;
				TimeSpan timeLeft = lastVideoTime.AddSeconds(upgradeTimeout) - DateTime.Now;
				// With 1 hour 5 minutes left this shows "1h5m", and with 45 minutes 10 seconds
				// left it shows "45m10s".
				if(timeLeft.Hours >= 1)
				{
					 timerText.text = timeLeft.Hours + "h" + timeLeft.Minutes + "m";
				}
				else
				{
					timerText.text = timeLeft.Minutes + "m" + timeLeft.Seconds + "s";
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

		// Show runs only on the change from unavailable to available, not every frame.
		if(!wasAvailable && available)
		{
			Show();
		}
	}

	public void Consume()
	{
		available = false;
		PlayerPrefs.SetString(upgradeName, DateTime.Now.ToString());

		adsManager.ShowDamageAd();

		OnConsume.Invoke();
		Hide();
	}

	public void Show()
	{
		timerText.text = "Watch Ad";
		adButton.interactable = true;
	}
	
	public void Hide(bool force = false)
	{
		adButton.interactable = false;
	}
	
	private void OnApplicationPause(bool pauseStatus)
	{
		if (!localNotification)
		{
			return;
		}
		
		// Cancelling runs on both pause and resume, so returning to the app clears any scheduled
		// notification.
		CheckForLocalNotifications();
		if (pauseStatus)
		{
			if (this.available)
				return;
			
			var lastVideoText = PlayerPrefs.GetString(upgradeName, string.Empty);
			if (lastVideoText != string.Empty)
			{
				DateTime lastVideoTime = DateTime.Parse(lastVideoText);
				// The notification delay equals the remaining cooldown, and each notification gets
				// a random ID.
				TimeSpan timeLeft = lastVideoTime.AddSeconds(this.upgradeTimeout) - DateTime.Now;

				var notificationParams = new NotificationParams()
				{
					Id = UnityEngine.Random.Range(0, Int32.MaxValue),
					Delay = timeLeft,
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
