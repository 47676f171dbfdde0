/*
 * Presents the offline-income popup. Init takes one IdleIncomeData per simulator, shows a row per
 * entry and starts a ten-second countdown. Income is credited through Collect, which runs when the
 * countdown completes in Update, when an ad fails (single value) or when an ad finishes (double
 * value). Collect adds to each listed simulator, hides the popup and sets collected, which stops
 * Update's checks.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IdleIncomeData
{
    public GameplaySimulator simulator;
    public BigInteger income;
}

public class IdleIncomeMenu : MonoBehaviour
{
    public GameObject content;
    public List<GameObject> incomeElements;

    public GameObject doubleButton;
    
    public CountdownController countdownController;
    
    private List<IdleIncomeData> _incomeList;

    /// <summary>
    /// Set by Collect and cleared by Init. While it is true, Update neither toggles the double
    /// button nor auto-collects.
    /// </summary>
    private bool collected = false;
    
    public void Init(List<IdleIncomeData> incomeList)
    {
        _incomeList = incomeList;
        
        incomeElements.ForEach(e => e.SetActive(false));
        
        for (int i = 0; i < incomeList.Count; i++)
        {
            // Entries beyond the pooled row objects are not displayed, but Collect still credits
            // them.
            if (i < incomeElements.Count)
            {
                IdleIncomeElement el = incomeElements[i].GetComponent<IdleIncomeElement>();

                incomeElements[i].SetActive(true);
                el.levelName.text = incomeList[i].simulator.shortName;
                el.income.text = "+" + incomeList[i].income.GetText();
                el.currentCoins.SetNumber(incomeList[i].simulator.GetCoins());
            }
        }

        countdownController.Init(10, "auto collect in ");

        collected = false;
    }

    /// <summary>
    /// The multiplier scales each BigInteger income, so an income of 1500 with multiplier 2 adds
    /// 3000 coins to that simulator.
    /// </summary>
    public void Collect(int multiplier = 1)
    {
        for (int i = 0; i < _incomeList.Count; i++)
        {
            _incomeList[i].simulator.AddCoins(_incomeList[i].income * multiplier);
        }
        
        Singleton<GlobalManager>.Instance.HideIdleIncome();
        DoozyUI.UIManager.Soundy.PlaySound("CollectIdleIncome");

        collected = true;
    }

    private void Update()
    {
        if (!collected)
        {
            doubleButton.SetActive(Singleton<AdsManager>.Instance.IsAdReady());
            
            if (countdownController.completed)
            {
                Collect(1);
            }
        }
    }

    public void Double()
    {
        if (!Singleton<AdsManager>.Instance.IsAdReady())
            return;

        // The countdown is stopped before the ad because Update collects at single value whenever
        // countdownController.completed is true.
        countdownController.Stop();

        Singleton<AdsManager>.Instance.ShowAd(AdComplete, AdFail);
    }

    public void AdComplete()
    {
        UnityEngine.Analytics.AnalyticsEvent.Custom("adWatched", new Dictionary<string, object>()
        {
            {"idleIncome", _incomeList.Count}
        });
        
        Collect(2);
    }

    public void AdFail()
    {
        Collect(1);
    }
}
