/*
 * Tracks a pool of tap charges: Consume spends one, Update refills one per timeToRefill seconds
 * while below the maximum, and UpdateUI shows the count and fill on the TapDamageController. While
 * isFull is set, Update does nothing. The first Consume from full clears isFull and starts the
 * timer, and Update sets it again once the maximum is reached.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class TapDamage
{
    bool isFull = true;
    public TapDamageProperties properties;

    public TapDamageController uiController;

    float timer = 0;
    float capacityPercentage = 0;

    public int currentCapacity = 0;

    public GameplaySimulator simulator;

    /// <summary>
    /// When the Tapacitor level bonus is active, its template value is added to the base capacity.
    /// </summary>
    int GetMaxCapacity()
    {
        if(simulator.bonusManager.HasActiveBonus(LevelBonusId.Tapacitor))
        {
            return properties.capacity + Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.Tapacitor).value;
        }
        else
            return properties.capacity;
    }


    public void Reset()
    {
        isFull = true;
        currentCapacity = GetMaxCapacity();
        UpdateUI();
    }

    public void Update(float deltaTime)
    {
        if (isFull)
        {
            return;
        }

        timer -= deltaTime;
        if(Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.TapacitorRecharge))
        {
            // With the TapacitorRecharge booster the timer also loses value percent of deltaTime,
            // so a value of 50 refills 1.5 times as fast.
            timer -= Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.TapacitorRecharge) * deltaTime / 100;
        }
        if (timer <= 0)
        {
            // Only one charge is added per call; any time left below zero is dropped when the
            // timer restarts.
            timer = properties.timeToRefill;
            currentCapacity++;
            UpdateUI();
            if (currentCapacity >= GetMaxCapacity())
            {
                isFull = true;
            }
        }
    }

    public void UpdateUI()
    {
        if (uiController != null)
        {
            if (!isFull)
            {
                // Whole charges plus the refilled part of the next one over max; the timer counts
                // down, so 2 charges, 1 s left of 3, max 5 gives (2 + 2/3) / 5 = 0.53.
                uiController.fill.fillAmount = (currentCapacity + (1 - timer / properties.timeToRefill)) / GetMaxCapacity();
            }
            else
            {
                uiController.fill.fillAmount = 1;
            }
            uiController.number.text = currentCapacity.ToString();
            if(currentCapacity > 2)
            {
                Singleton<GlobalManager>.Instance.gameplayUI.tapacitor.SetActive(false);
            }
        }
    }

    public bool Consume(bool freeTap = false)
    {
        if(freeTap)
        {
            return true;
        }
        // Free taps and the tutorial succeed without spending a charge or starting the refill.
        if(Singleton<GlobalManager>.Instance.IsTutorial())
        {
            return true;
        }
        if (currentCapacity > 0)
        {
            currentCapacity--;
            UpdateUI();
            // The timer starts only when leaving the full state, so spending more charges
            // mid-refill does not restart it.
            if (isFull)
            {
                isFull = false;
                timer = properties.timeToRefill;
            }
            return true;
        }
        return false;
    }
}
