/*
 * Shows a coin pouch that refills over gameplaySettings.freeCoinsRefillTime seconds, with its fill
 * image and shown amount growing as time passes. The full-refill moment is kept in PlayerPrefs so
 * progress survives restarts. Update polls SlowUpdate about every 0.2 s until the pouch is full.
 * Consume pays out the filled share of the reward, restarts the refill and recomputes the reward.
 * On pause it can schedule a notification for the moment the pouch is full.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;
using Assets.SimpleAndroidNotifications;

public class FreeCoinsRefillerController : MonoBehaviour 
{
    [Header("Full refill time in seconds")]

    public TextMeshProUGUI rewardText;
    public Image fillingImage;
    
    private const float updateRate = 0.2f;
    private float updateTimer = 0;

    private DateTime fullRefillTime;
    private bool isFull = false;
    private float percent;

    private GameManager gameManager;
    private BigInteger reward;
      
    public bool localNotification;
    public string notificationTitle;
    public string notificationMessage;
    
    private SoundManager soundManager;
    
    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        soundManager = FindObjectOfType<SoundManager>();
        
        string shopFullRefillTime = PlayerPrefs.GetString("_shopFullRefillTime", string.Empty);
        if(!string.IsNullOrEmpty(shopFullRefillTime))
        {
            fullRefillTime = DateTime.Parse(shopFullRefillTime);
        }
        else
        {
            fullRefillTime = DateTime.Now.AddSeconds(gameManager.gameplaySettings.freeCoinsRefillTime);
            PlayerPrefs.SetString("_shopFullRefillTime", fullRefillTime.ToString());
        }
        
        ComputeReward();
    }
    
    void Update()
    {
        if(isFull) return;
        
        updateTimer += Time.deltaTime;
        
        if(updateTimer >= updateRate)
        {
            updateTimer = 0;
            SlowUpdate();
        }
    }
    
    void SlowUpdate()
    {
        // Once the refill time has passed, the pouch is marked full, which stops Update polling
        // until Consume clears the flag.
        if(fullRefillTime < DateTime.Now)
        {
            isFull = true;
            rewardText.text = Utils.GetFormattedCost(reward);
            fillingImage.fillAmount = 1;
            percent = 1;
            return;
        }
        
        TimeSpan deltaTime = fullRefillTime - DateTime.Now;
        
        // percent is the share of the refill time still remaining, clamped to 0..1; for example,
        // 900 s left of 3600 gives 0.25, so the image shows 0.75 filled.
        percent = Mathf.Max(Mathf.Min(1, (float)deltaTime.TotalSeconds / (float)gameManager.gameplaySettings.freeCoinsRefillTime), 0);
        
        fillingImage.fillAmount = 1f - percent;
        // The amount is scaled in whole percents before dividing; for example, a reward of 1000 at
        // 0.75 filled gives 1000*75/100 = 750.
        rewardText.text = Utils.GetFormattedCost(reward * (BigInteger)((long)((1f - percent) * 100)) / 100);
    }
    
    public void Consume()
    {
        // This restarts the refill from now and saves the new time, so the next Start resumes from
        // it.
        PlayerPrefs.SetString("_shopFullRefillTime", DateTime.Now.AddSeconds(gameManager.gameplaySettings.freeCoinsRefillTime).ToString());
        fullRefillTime = DateTime.Now.AddSeconds(gameManager.gameplaySettings.freeCoinsRefillTime);
        
        if(!reward.IsNegative && !reward.IsZero) soundManager.PlayCoinCollected();
        // isFull and percent are read before they are reset below, so the payout matches the
        // amount that was shown.
        PlayerData.Instance.Coins += (!isFull ? reward * (BigInteger)((long)((1f - percent) * 100)) / 100  : reward);
        
        // Only emptying a full pouch counts toward the coinPouches achievement.
        if(isFull)
            PlayerData.Instance.MakeAchievementProgress("coinPouches", 1);
            
        isFull = false;
        
        ComputeReward();
    }
    
    public void ComputeReward()
    {
        if(gameManager == null)
            gameManager = FindObjectOfType<GameManager>();
            
        // Without wave info the per-enemy reward is 0, so the pouch shows and pays nothing.
        BigInteger gameCoinReward = (gameManager.waveInfo == null ? 0 : gameManager.waveInfo.enemyReward);
        reward = (BigInteger)gameManager.gameplaySettings.freeCoinsNumKillsReward * gameCoinReward;
        SlowUpdate();
    }
    
    void OnApplicationPause(bool pauseStatus)
    {
        if(!localNotification)
            return;
            
        CheckForLocalNotifications();
        
        if (pauseStatus)
        {
            if(isFull)
                return;
                
            TimeSpan deltaTime = fullRefillTime - DateTime.Now;

            // The returned id is saved so the next pause or resume can cancel exactly this
            // notification.
            PlayerPrefs.SetInt("_shopNotificationId", NotificationManager.SendWithAppIcon(deltaTime, notificationTitle, notificationMessage, new Color(0, 0.5f, 0), NotificationIcon.Bell));
        }
    }

    private void CheckForLocalNotifications()
    {
        // Cancels only this pouch's own reminder, so other components' reminders survive.
        NotificationManager.Cancel(PlayerPrefs.GetInt("_shopNotificationId"));
    }
}
