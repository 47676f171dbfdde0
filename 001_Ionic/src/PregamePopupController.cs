/*
 * Fills the pre-game popup from a GameplaySimulator: coin budget, creep reward with any booster,
 * idle income with its upgrade multiplier, level title and a leaderboard rank delivered through
 * ScoreCallback. Init also lays out three bonus slots. Occupied slots get a reroll handler, empty
 * slots get an unlock or buy handler, and every slot gets a tooltip. Those handlers open the
 * shared unlock-bonus dialog with a price. Both ShowTooltip overloads share one auto-hide timer.
 * Init must run first, because every handler reads the simulator it stores.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using DG.Tweening;

public class PregamePopupController : MonoBehaviour
{
    public UIButton playButton;
    public TextMeshProUGUI budget;
    public TextMeshProUGUI idleIncome;
    public TextMeshProUGUI rank;
    public TextMeshProUGUI creepReward;
    public TextMeshProUGUI levelName;
    public TextMeshProUGUI title;
    public List<BonusUIController> bonusUIControllers = new List<BonusUIController>();
    public GameObject tooltip;
    public TextMeshProUGUI tooltipText;
    /// <summary>
    /// Stored by Init and read when a handler fires, so tooltip, buy, reroll and leaderboard
    /// actions work on the simulator passed to the latest Init.
    /// </summary>
    GameplaySimulator simulator;
    public Sprite rubySprite;

    public void Init(GameplaySimulator sim)
    {
        tooltip.SetActive(false);
        budget.SetNumber(sim.GetCoins());

        if (Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.MoreCreepCoins))
        {
            // With the MoreCreepCoins booster active, the shown reward is the base reward times
            // one plus the booster's configured value.
            creepReward.SetNumber(sim.GetEnemyReward()*(1 + Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.MoreCreepCoins)));
        }
        else
        {
            creepReward.SetNumber(sim.GetEnemyReward());
        }
        System.Numerics.BigInteger income = sim.GetIdleIncome();
        // A level above -1 means the idle-income upgrade was bought. Its multiplier is a
        // percentage bonus, so income 200 with multiplier 50 shows 200 * 150 / 100 = 300, and
        // integer division truncates any remainder.
        if (Singleton<UpgradesManager>.Instance.idleIncomeLevel > -1)
        {
            income = income * (100 + Singleton<UpgradesManager>.Instance.GetIdleIncomeMultiplier()) / 100;
        }
        // The collection period is shown in minutes, so 90 seconds reads as 1.5min.
        idleIncome.text = income.GetText() + "/" + sim.GetSecondsToCollect() / 60f + "min";
        Singleton<PlayfabManager>.Instance.GetLevelScore(sim.levelData.levelId, ScoreCallback);

        simulator = sim;
        title.text = sim.mapDisplayName;

        int idx = 0;
        // Occupied slots, one per active bonus, show the bonus avatar with its animation rewound
        // and paused, plus a reroll button.
        for (idx = 0; idx < simulator.bonusManager.activeBonuses.Count; idx++)
        {
            bonusUIControllers[idx].bonusAvatar.gameObject.SetActive(true);
            bonusUIControllers[idx].bonusAvatar.GetComponent<DOTweenAnimation>().DORewind();
            bonusUIControllers[idx].bonusAvatar.GetComponent<DOTweenAnimation>().DOPause();
            bonusUIControllers[idx].bonusAvatar.sprite = Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(simulator.bonusManager.activeBonuses[idx].bonusId).avatar;
            bonusUIControllers[idx].buyNowButton.SetActive(false);
            bonusUIControllers[idx].rerollButton.SetActive(true);
            bonusUIControllers[idx].unlockText.gameObject.SetActive(false);
            bonusUIControllers[idx].rerollButton.GetComponent<UIButton>().OnClick.RemoveAllListeners();
            // A per-iteration copy is needed because idx is declared outside the loop, so a lambda
            // capturing idx itself would see its value after both loops end.
            int index_capture=idx;
            bonusUIControllers[idx].rerollButton.GetComponent<UIButton>().OnClick.AddListener(() => {ReRoll(index_capture);});
            // Cleared first, as the reroll button is, so repeated Init calls stack no tooltip handlers.
            bonusUIControllers[idx].GetComponent<UIButton>().OnClick.RemoveAllListeners();
            // The bonus id is looked up at click time, so the tooltip follows whatever bonus sits
            // in that slot then.
            bonusUIControllers[idx].GetComponent<UIButton>().OnClick.AddListener(() => { ShowTooltip(simulator.bonusManager.activeBonuses[index_capture].bonusId); });
        }
        // The remaining slots up to index 2 are empty. idx advances together with i, so both name
        // the same slot.
        for (int i = idx; i < 3; i++)
        {
            bonusUIControllers[idx].bonusAvatar.gameObject.SetActive(false);
            bonusUIControllers[idx].rerollButton.SetActive(false);
            bonusUIControllers[idx].buyNowButton.SetActive(true);
            bonusUIControllers[idx].GetComponent<UIButton>().OnClick.RemoveAllListeners();

            int capture = idx;
            bonusUIControllers[idx].GetComponent<UIButton>().OnClick.AddListener(() => { ShowTooltip("Unlock at wave " + Singleton<GlobalManager>.Instance.settings.bonusWaveUnlock[capture]); });

            // A slot counts as reached only once the current wave is strictly past its unlock
            // wave. Then its button opens the price-0 UnlockBonus flow; otherwise the slot shows
            // the unlock text and its button opens the priced BuyBonus flow.
            if (simulator.CurrentWave > Singleton<GlobalManager>.Instance.settings.bonusWaveUnlock[idx])
            {
                bonusUIControllers[idx].unlockText.gameObject.SetActive(false);
                bonusUIControllers[idx].bonusAvatar.gameObject.SetActive(true);
                bonusUIControllers[idx].bonusAvatar.GetComponent<DOTweenAnimation>().DORestart();
                bonusUIControllers[idx].buyNowButton.GetComponent<UIButton>().OnClick.RemoveAllListeners();
                bonusUIControllers[idx].buyNowButton.GetComponent<UIButton>().OnClick.AddListener(UnlockBonus);
            }
            else
            {
                bonusUIControllers[idx].unlockText.text = "Unlock at wave " + Singleton<GlobalManager>.Instance.settings.bonusWaveUnlock[idx];
                bonusUIControllers[idx].unlockText.gameObject.SetActive(true);
                bonusUIControllers[idx].buyNowButton.SetActive(false);
                bonusUIControllers[idx].buyNowButton.GetComponent<UIButton>().OnClick.RemoveAllListeners();
                int index_capture = idx;
                bonusUIControllers[idx].buyNowButton.GetComponent<UIButton>().OnClick.AddListener(()=>{BuyBonus(index_capture);});
            }
            // Whatever the branch above did, the buy button is then shown only on the first empty
            // slot, the one whose index equals the active bonus count.
            bonusUIControllers[idx].buyNowButton.SetActive(simulator.bonusManager.activeBonuses.Count==i);
            idx++;
        }
    }
    public void ShowTooltip(LevelBonusId id)
    {
        // CancelInvoke drops any pending HideTooltip, so a tooltip shown again stays up the full
        // five seconds instead of closing early.
        CancelInvoke();
        tooltip.SetActive(true);
        tooltipText.text = simulator.bonusManager.GetBonus(id).description;
        Invoke("HideTooltip", 5f);
    }
    public void ShowTooltip(string text)
    {
        CancelInvoke();
        tooltip.SetActive(true);
        tooltipText.text = text;
        Invoke("HideTooltip", 5f);
    }
    public void HideTooltip()
    {
        tooltip.SetActive(false);
    }
    public void UnlockBonus()
    {
        Singleton<GlobalManager>.Instance.gameplayUI.unlockBonus.Show();
        Singleton<GlobalManager>.Instance.gameplayUI.unlockBonus.GetComponent<UnlockBonusController>().Init(simulator, false, 0);
        tooltip.SetActive(false);
    }
    public void BuyBonus(int slot)
    {
        Singleton<GlobalManager>.Instance.gameplayUI.unlockBonus.Show();


        // The price shrinks as the unlock wave nears. With unlock waves 5, 10, 20, slot 1, current
        // wave 8 and base price 100: waveDiff is 10 - 7 = 3, slotDiff is 10 - 5 = 5, and the price
        // is min(100, 100 * 3 / 5) = 60. For slot 0 the gap counts from wave 0.
        int waveDiff = Singleton<GlobalManager>.Instance.settings.bonusWaveUnlock[slot]- ( simulator.CurrentWave-1);
        int slotDiff = slot == 0 ? Singleton<GlobalManager>.Instance.settings.bonusWaveUnlock[0] : (Singleton<GlobalManager>.Instance.settings.bonusWaveUnlock[slot] - Singleton<GlobalManager>.Instance.settings.bonusWaveUnlock[slot-1]);

        int price = Mathf.Min(Singleton<GlobalManager>.Instance.settings.bonusBuyPrices[slot],(Singleton<GlobalManager>.Instance.settings.bonusBuyPrices[slot]* waveDiff) / (slotDiff));

        Singleton<GlobalManager>.Instance.gameplayUI.unlockBonus.GetComponent<UnlockBonusController>().Init(simulator, true, price);
        tooltip.SetActive(false);
    }
    public void ReRoll(int index = -1)
    {
        Singleton<GlobalManager>.Instance.gameplayUI.unlockBonus.Show();
        // The index names which occupied slot to reroll; the default -1 is passed through
        // unchanged.
        Singleton<GlobalManager>.Instance.gameplayUI.unlockBonus.GetComponent<UnlockBonusController>().Init(simulator, true, Singleton<GlobalManager>.Instance.settings.bonusRerollPrice, index);
        tooltip.SetActive(false);
    }

    public void ScoreCallback(int score)
    {
        rank.text = "#"+ score;
    }
    public void OpenLeaderboard()
    {
        Singleton<GlobalManager>.Instance.gameplayUI.levelLeaderboard.Show();
        var leaderboard = Singleton<GlobalManager>.Instance.gameplayUI.levelLeaderboard.GetComponent<LevelLeaderboard>();
        leaderboard.Init(simulator.levelData.levelId);
        leaderboard.title.text = simulator.mapDisplayName;
    }
}
