/*
 * Holds a free tower upgrade behind a cooldown saved in PlayerPrefs under upgradeName. While it is
 * unavailable, Update re-checks every frame, updating the countdown text, the button state and a
 * mask that widens as the cooldown runs out. Once available it stops checking until Consume saves
 * a new time and fires OnConsume. On pause it can schedule a notification for the end of the
 * cooldown and save its id, so that resuming cancels it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;
using Assets.SimpleAndroidNotifications;

public class FreeTowerUpgrade : MonoBehaviour
{
    public string upgradeName;
    public long upgradeTimeout;
    public RectMask2D rectMask;
    public TextMeshProUGUI upgradeText;
    public Button button;
    public GameObject container;
    
    public bool localNotification;
    public string notificationTitle;
    public string notificationMessage;

    private GlobalManager globalManager;
    private bool available = false;
    
    public UnityEvent OnConsume;
    
    /// <summary>
    /// This is the mask size captured at Start, which is the full width the mask reaches when the
    /// cooldown ends.
    /// </summary>
    private Vector2 sizeDelta;

    void Start()
    {
        globalManager = FindObjectOfType<GlobalManager>();
        sizeDelta = rectMask.rectTransform.sizeDelta;
        CheckAvailable();
    }

    void Update()
    {
        if (!available)
        {
            CheckAvailable();
        }
    }

    private void CheckAvailable()
    {
        bool prevAvailable = available;
        string savedTime = PlayerPrefs.GetString(upgradeName, string.Empty);

        if (savedTime != string.Empty)
        {
            DateTime time = DateTime.Parse(savedTime);
            // Because this uses >=, an elapsed time exactly equal to upgradeTimeout already counts
            // as over.
            bool timeoutElapsed = (DateTime.Now - time).TotalSeconds >= upgradeTimeout;

            if (timeoutElapsed)
            {
                available = true;
                upgradeText.text = "Free Upgrade";
                button.interactable = true;
            }
            else
            {
                button.interactable = false;
                available = false;
                TimeSpan timeLeft = time.AddSeconds(upgradeTimeout) - DateTime.Now;

                //2h15m, 12m31s... etc
                if (timeLeft.Hours >= 1)
                {
                    upgradeText.text = timeLeft.Hours.ToString() + "h" + timeLeft.Minutes.ToString() + "m";
                }
                else if (timeLeft.Minutes >= 1)
                {
                    upgradeText.text = timeLeft.Minutes.ToString() + "m" + timeLeft.Seconds.ToString() + "s";
                }
                else
                {
                    // Adding one makes the last second read 1s rather than 0s; for example, 0.4 s
                    // left shows 1s.
                    upgradeText.text = (timeLeft.Seconds + 1).ToString() + "s";
                }

                // The width grows with the elapsed share; for example, a width of 200 with 900 s
                // left of 3600 gives 200*0.75 = 150.
                rectMask.rectTransform.sizeDelta = new Vector2(sizeDelta.x * Mathf.Clamp01(1f - (float)timeLeft.TotalSeconds / upgradeTimeout), sizeDelta.y);
            }
        }
        else
        {
            // No saved time means the upgrade was never consumed; the text and button are left as
            // they are.
            available = true;
        }
    }

    public void Consume()
    {
        available = false;
        PlayerPrefs.SetString(upgradeName, DateTime.Now.ToString());
        // The button is disabled at once rather than waiting for the next frame's check.
        button.interactable = false;

        OnConsume.Invoke();
    }
    
    void OnApplicationPause(bool pauseStatus)
    {
        if(!localNotification)
            return;
            
        // Clears only this upgrade's own scheduled notification, not those set by other
        // controllers.
        CheckForLocalNotifications();
        
        if (pauseStatus)
        {
            if(available)
                return;
                
            string savedTime = PlayerPrefs.GetString(upgradeName, string.Empty);
            if (savedTime != string.Empty)
            {
                var time = DateTime.Parse(savedTime);
                TimeSpan timeLeft = time.AddSeconds(upgradeTimeout) - DateTime.Now;

                // The key includes upgradeName, so each upgrade keeps its own notification id.
                PlayerPrefs.SetInt(upgradeName + "_notificationId", NotificationManager.SendWithAppIcon(timeLeft, notificationTitle, notificationMessage, new Color(0, 0.5f, 0), NotificationIcon.Bell));
            }
        }
    }
    
    private void CheckForLocalNotifications()
    {
        NotificationManager.Cancel(PlayerPrefs.GetInt(upgradeName + "_notificationId"));
    }
}
