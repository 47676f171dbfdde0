/*
 * Runs one timed booster. Load restores a saved expiry from PlayerPrefs and subscribes to ruby
 * changes. Activation by ad or by gems extends the expiry and registers the id with
 * BoosterManager. A frame countdown and a wall-clock expiry run side by side, and Update ends the
 * booster and deletes its saved key when either runs out. Load fills the cost text and restores
 * active state, so it runs before the panel is used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using TMPro;
using System;

public class BoosterController : MonoBehaviour
{
    public BoosterId id;
    public long minutes = 5;
    public int gemCost;
    /// <summary>
    /// Wall-clock end time; its round-trip string is what PlayerPrefs keeps between sessions.
    /// </summary>
    public DateTime expireTimestamp;

    bool isActive;
    float timer;
    bool counting;

    public BoosterUIController uiController;

    public string description;

    public bool IsActive() { return isActive; }

    public void Load()
    {
        Singleton<GlobalManager>.Instance.OnRubiesChanged.AddListener(OnRubiesChanged);

        uiController.gemCost.text = gemCost.ToString();

        string timestamp = PlayerPrefs.GetString("booster" + id.ToString());
        if (!string.IsNullOrEmpty(timestamp))
        {
            // Parses the round-trip (ISO 8601) string written below, which reads back in any culture.
            expireTimestamp = DateTime.Parse(timestamp);

            isActive = expireTimestamp > DateTime.Now;
            if (isActive)
            {
                timer = (float)(expireTimestamp - DateTime.Now).TotalSeconds;
                counting = true;
                Singleton<BoosterManager>.Instance.AddBooster(id);
            }
        }
        
        UpdateUI();
    }

    void Update()
    {
        if (counting)
        {
            timer -= Time.deltaTime;
            // The wall-clock check also catches time that passed without frames.
            if (timer < 0 || DateTime.Now > expireTimestamp)
            {
                counting = false;
                Singleton<BoosterManager>.Instance.RemoveBooster(id);
                isActive = false;
                PlayerPrefs.DeleteKey("booster" + id.ToString());
            }
        }

    }

    public void ActivateBooster(bool ad = true)
    {
        // Buying while active stacks time: 3 minutes left plus 5 gives an expiry 8 minutes away.
        // When inactive, both clocks restart from now.
        if (!isActive)
        {
            expireTimestamp = DateTime.Now;
            timer = 0;
        }
        expireTimestamp = expireTimestamp.AddMinutes(minutes);
        counting = true;
        timer += minutes * 60;
        Singleton<BoosterManager>.Instance.AddBooster(id);
        isActive = true;
        PlayerPrefs.SetString("booster" + id.ToString(), expireTimestamp.ToString("o"));

        AnalyticsEvent.Custom("boosterBought", new System.Collections.Generic.Dictionary<string, object>
        {
            { "booster", id.ToString() },
            { "ad", ad }
        });
    }

    public void BuyWithGems()
    {
        // Rubies are deducted only in the branch that activates; otherwise the not-enough-rubies
        // prompt opens.
        if (Singleton<GlobalManager>.Instance.GetRubies() >= gemCost)
        {
            ActivateBooster(false);
            Singleton<GlobalManager>.Instance.AddRubies(-gemCost);
        }
        else
        {
            Singleton<GlobalManager>.Instance.OpenNotEnoughRubies();
        }
        OnRubiesChanged();
    }

    public void OnRubiesChanged()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        uiController.gemCost.color = Singleton<GlobalManager>.Instance.GetRubies() >= gemCost ? Color.white : Color.red;

        // description is a format string: {0} takes the booster's value from settings and {1} the
        // minutes.
        uiController.desc.text = string.Format(description, Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(id), 
            minutes);
    }

    public void WatchAd()
    {
        if (Singleton<AdsManager>.Instance.IsAdReady())
        {
            // Activation runs only when the ad finishes; any other result does nothing.
            Singleton<AdsManager>.Instance.ShowAd(()=> { ActivateBooster(); }, null);
        }
    }
}
