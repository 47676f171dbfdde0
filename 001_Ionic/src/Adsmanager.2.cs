/*
 * Shows Unity rewarded video ads on request and grants a reward for each one watched to the end.
 * Start picks the game id by platform and initializes the ad service. Each public Show method
 * checks that the "rewardedVideo" placement is ready and passes its own handler as the result
 * callback. Coin and gem amounts are stored in fields before the ad plays, so the handler can add
 * them later. Every handler acts on a Finished result by counting toward the "adsWatched"
 * achievement, playing a sound and logging an "adWatched" Facebook app event.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Adsmanager : MonoBehaviour
{
    [SerializeField]
    private string androidGameId = "ANDROID_GAME_ID";
    [SerializeField]
    private string iosGameId = "IOS_GAME_ID";
    [SerializeField]
    private bool testMode;

    /// <summary>
    /// Holds the amount from the most recent ShowGemAd call until HandleGemAd adds it to the
    /// player's rubies.
    /// </summary>
    private long rubiesReward;
    /// <summary>
    /// Holds the amount from the most recent ShowCoinAd call until HandleCoinAd adds it to the
    /// player's coins.
    /// </summary>
    private BigInteger coinReward;

    private SoundManager soundManager;

    private void Start()
    {
        this.soundManager = FindObjectOfType<SoundManager>();

        // Only the iPhone player uses the iOS id; every other platform, the editor included, uses
        // the Android id.
        string gameId = Application.platform == RuntimePlatform.IPhonePlayer ? this.iosGameId : this.androidGameId;

        // Initialization is skipped on unsupported platforms and when the service is already
        // initialized, so a second instance of this component does not initialize it again.
        if (Advertisement.isSupported && !Advertisement.isInitialized)
        {
            Advertisement.Initialize(gameId, testMode);
        }
    }

    public void ShowDoubleReward()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // The reward is not granted here: the callback runs after the ad closes and receives
            // the result.
            var options = new ShowOptions { resultCallback = HandleDoubleReward };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    public void ShowDamageAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleDamageAd };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    public void ShowUpgradeTowerAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleTowerUpgrade };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    public void ShowCoinAd(BigInteger val)
    {
        // The amount is stored even when no ad is ready; the next ShowCoinAd call overwrites it.
        this.coinReward = val;

        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleCoinAd };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    public void ShowGemAd(long val)
    {
        this.rubiesReward = val;
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleGemAd };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleGemAd(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:

                // Uses the stored amount, so a later ShowGemAd call before this callback runs
                // changes what is paid.
                PlayerData.Instance.Rubies += this.rubiesReward;
                PlayerData.Instance.MakeAchievementProgress("adsWatched", 1);
                this.soundManager.PlayCompleteWatchAd();
                Facebook.Unity.FB.LogAppEvent("adWatched"); //Facebook Event Tracker
                break;

            // Skipped and failed ads grant nothing and log nothing here.
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }

    void HandleCoinAd(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:

                PlayerData.Instance.Coins += this.coinReward;
                PlayerData.Instance.MakeAchievementProgress("adsWatched", 1);
                this.soundManager.PlayCompleteWatchAd();
                Facebook.Unity.FB.LogAppEvent("adWatched"); //Facebook Event Tracker
                break;

            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }
    void HandleDoubleReward(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // Searches the scene for the GameManager at callback time rather than keeping a
                // reference.
                FindObjectOfType<GameManager>().CollectReward(true);
                PlayerData.Instance.MakeAchievementProgress("adsWatched", 1);
                this.soundManager.PlayCompleteWatchAd();
                Facebook.Unity.FB.LogAppEvent("adWatched"); //Facebook Event Tracker
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    void HandleDamageAd(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:

                GameManager gameManager = FindObjectOfType<GameManager>();
                // This ad grants a damage upgrade, so it advances the "damageUpgrades" achievement
                // as well as "adsWatched".
                gameManager.tapDamageManager.UpgradeDamage();
                PlayerData.Instance.MakeAchievementProgress("damageUpgrades", 1);
                PlayerData.Instance.MakeAchievementProgress("adsWatched", 1);
                // Runs after the upgrade so that Init sees the new damage level.
                FindObjectOfType<DamageSkillElement>().Init();
                this.soundManager.PlayCompleteWatchAd();
                // Two sounds play on completion: the ad-complete sound and the tap-damage upgrade
                // sound.
                this.soundManager.PlayUpgradeTapDamage();
                Facebook.Unity.FB.LogAppEvent("adWatched"); //Facebook Event Tracker
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
    void HandleTowerUpgrade(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // The tower upgrade itself is done by the GameManager; this handler adds the
                // achievement, sound and event.
                FindObjectOfType<GameManager>().DoAdTowerUpgrade();
                PlayerData.Instance.MakeAchievementProgress("adsWatched", 1);
                this.soundManager.PlayCompleteWatchAd();
                Facebook.Unity.FB.LogAppEvent("adWatched"); //Facebook Event Tracker
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
