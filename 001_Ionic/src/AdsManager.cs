/*
 * Wraps Unity Ads. Awake initializes the service. ShowAd plays an ad, then on a finished view
 * calls success and plays a sound, or calls fail on any other result.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : Singleton<AdsManager>
{
    public void Awake()
    {
        Advertisement.Initialize(Advertisement.gameId);
    }


    public bool IsAdReady()
    {
        return Advertisement.IsReady();
    }

    public void Update()
    {
    }

    public void ShowAd(System.Action success, System.Action fail)
    {
        // When no ad is ready, neither callback runs.
        if (!IsAdReady())
            return;

        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show(options);
        
        void HandleShowResult(ShowResult result)
        {
            if (result == ShowResult.Finished)
            {
                success();
                DoozyUI.UIManager.Soundy.PlaySound("AdComplete");
            }
            else
            {
                if(fail != null)
                    fail();
            }
        }
    }
}
