/*
 * Refreshes a booster panel each frame: the watch-ad button is interactable only while an ad is
 * ready, and the timer shows time left until the controller's expiry.
 */
using UnityEngine;
using TMPro;

public class BoosterUIController : MonoBehaviour
{
    public BoosterController controller;

    public TextMeshProUGUI gemCost;
    public TextMeshProUGUI desc;
    public TextMeshProUGUI timer;
    public DoozyUI.UIButton watchAdButton;

    public void Update()
    {
        watchAdButton.Interactable = Singleton<AdsManager>.Instance.IsAdReady();
        if (controller.IsActive())
        {
            System.TimeSpan timespan = controller.expireTimestamp - System.DateTime.Now;
            // Shows the two largest units: 1h5m30s reads 1h5m, 4m10s reads 4m10s, 45s reads 45s.
            if (timespan.Hours > 0)
            {
                timer.text = timespan.Hours + "h" + timespan.Minutes + "m";
            }
            else if(timespan.Minutes > 0)
            {
                timer.text = timespan.Minutes + "m" + timespan.Seconds + "s";
            }
            else
            {
                timer.text = timespan.Seconds + "s";
            }
        }
        else
        {
            timer.text = "0m0s";
        }
        
    }
}
