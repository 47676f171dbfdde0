/*
 * Shows a simulator's coins and a bar that fills toward its next idle-income collect time.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IdleIncomeController : MonoBehaviour
{
    public GameplaySimulator simulator;
    public TextMeshProUGUI incomeText;
    public Image fill;

    public void Init(GameplaySimulator sim)
    {
        simulator = sim;

        incomeText.SetNumber(simulator.GetCoins());
    }

    private void Update()
    {
        if (simulator != null)
        {
            // With 300 seconds per collect and 60 left, 60/300 = 0.2, so the fill is 0.8. Past-due
            // times clamp to 1.
            float percentage = (float) (simulator.GetCollectTimestamp() - DateTime.Now).TotalSeconds /
                               simulator.GetSecondsToCollect();

            percentage = Mathf.Clamp01(1f - percentage);

            fill.fillAmount = percentage;
        }
    }
}
