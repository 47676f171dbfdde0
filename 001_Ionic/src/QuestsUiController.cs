/*
 * Fills a fixed set of quest rows from the simulator's active quests, showing progress, the reward
 * and a collect button once a quest is complete. Collecting pays coins, tells the quest manager,
 * and then re-runs Init so every row reflects the new quest list. CheckAds adds a double-reward
 * button to completed quests when an ad is ready. Update keeps calling CheckAds each frame until
 * adsReady is set. Init must be called before either method does anything, because both return
 * early while the simulator is null.
 */
using System.Collections.Generic;
using System.Numerics;
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class QuestsUiController : MonoBehaviour
{
    public List<QuestUiController> questControllers;
    public RectTransform content;
    GameplaySimulator simulator;
    /// <summary>
    /// False after each Init, and set to true only once CheckAds has found an ad ready. While it is
    /// false, Update keeps polling.
    /// </summary>
    bool adsReady;
    public void Init(GameplaySimulator sim)
    {
        simulator = sim;
        // Every row is hidden first, so rows left over from a longer quest list stay hidden. For
        // example, with 3 active quests and 5 rows, only the first 3 rows are shown again.
        questControllers.ForEach(q => q.gameObject.SetActive(false));
        if (simulator == null)
        {
            return;
        }
        for (int i = 0; i < simulator.questManager.activeQuests.Count && i < questControllers.Count; i++)
        {
            Quest quest = simulator.questManager.activeQuests[i];
            questControllers[i].gameObject.SetActive(true);
            questControllers[i].questText.text = quest.questText;
            // Clamps the displayed count to the requirement: with a requirement of 5 and a current
            // value of 7, the text shows 5.
            questControllers[i].questProgressText.text = Mathf.Min(quest.template.requirement[quest.difficulty], quest.currentValue).ToString();
            // Float division gives the fill fraction, capped at 1. For example, 3 of 5 gives 0.6,
            // and 7 of 5 gives min(1, 1.4) = 1.
            questControllers[i].questFill.fillAmount = Mathf.Min(1, (float)quest.currentValue / (float)quest.template.requirement[quest.difficulty]);
            // Hidden here and shown again only by CheckAds, and only when an ad is ready.
            questControllers[i].doubleButton.SetActive(false);
            BigInteger reward = quest.enemyReward * quest.template.reward[quest.difficulty];
            if (simulator.bonusManager.HasActiveBonus(LevelBonusId.QuestReward))
            {
                // The bonus value acts as a percentage added on top. A value of 50 turns 200 into
                // 200 * 150 / 100 = 300. Integer division drops any remainder, so 7 becomes 1050 /
                // 100 = 10.
                reward = reward * (Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.QuestReward).value + 100) / 100;
            }
            questControllers[i].collectText.SetNumber(reward);
            questControllers[i].rewardValue.SetNumber(reward);
            // A quest counts as complete once its current value reaches the requirement for its
            // difficulty.
            if (quest.currentValue >= quest.template.requirement[quest.difficulty])
            {
                questControllers[i].collectButton.gameObject.SetActive(true);
                questControllers[i].reward.gameObject.SetActive(false);
                // Init runs again after every collection, so old listeners are removed first to
                // avoid paying out more than once per click.
                questControllers[i].collectButton.GetComponent<UIButton>().OnClick.RemoveAllListeners();
                // The payout is recomputed without the bonus. The bonus is applied when the button
                // is clicked, so it depends on whether the bonus is active at that moment.
                BigInteger payout = quest.enemyReward * quest.template.reward[quest.difficulty];
                // The row position is captured now, so the coin animation starts from where the
                // row was when it was built.
                Vector2 startPos = questControllers[i].transform.position;
                questControllers[i].collectButton.GetComponent<UIButton>().OnClick.AddListener(() =>
                {
                    if (simulator.bonusManager.HasActiveBonus(LevelBonusId.QuestReward))
                    {
                        payout = payout * (Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.QuestReward).value + 100) / 100;
                    }
                    simulator.AddCoins(payout);
                    // The quest manager is updated before Init runs, so the rebuilt rows come from
                    // the updated quest list.
                    simulator.questManager.QuestCollected(quest);
                    Init(simulator);

                    AnalyticsEvent.Custom("questCollected", new Dictionary<string, object> {
                        { "id",quest.id.ToString()},
                    });

                    Singleton<GlobalManager>.Instance.gameplayUI.coinSpawner.Spawn(transform, startPos, Singleton<GlobalManager>.Instance.gameplayUI.coinsImage.transform);

                });
            }
            else
            {
                questControllers[i].collectButton.gameObject.SetActive(false);
                questControllers[i].reward.gameObject.SetActive(true);
            }
        }
        // Resetting the flag makes CheckAds re-evaluate the freshly built rows. If no ad is ready
        // yet, Update keeps retrying.
        adsReady = false;
        CheckAds();
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
    }
    public void CheckAds()
    {
        if (simulator == null)
        {
            return;
        }
        // Only when an ad is ready does this set adsReady and show the double buttons. Otherwise
        // adsReady stays false and Update calls this method again on the next frame.
        if (Singleton<AdsManager>.Instance.IsAdReady())
        {
            adsReady = true;
            for (int i = 0; i < simulator.questManager.activeQuests.Count && i < questControllers.Count; i++)
            {
                Quest quest = simulator.questManager.activeQuests[i];
                if (quest.currentValue >= quest.template.requirement[quest.difficulty])
                {
                    questControllers[i].doubleButton.SetActive(true);
                    // Like Init, this takes the base payout without the bonus and applies the
                    // bonus inside the ad callbacks.
                    BigInteger payout = quest.enemyReward * quest.template.reward[quest.difficulty];
                    questControllers[i].doubleButton.GetComponent<UIButton>().OnClick.RemoveAllListeners();
                    Vector2 startPos = questControllers[i].transform.position;
                    questControllers[i].doubleButton.GetComponent<UIButton>().OnClick.AddListener(() =>
                    {
                        // ShowAd gets two callbacks. The first pays twice the payout and logs
                        // adWatched. The second pays the normal payout and logs questCollected.
                        // Both then mark the quest collected and rebuild the rows. For example, a
                        // payout of 300 grants 600 coins through the first callback and 300
                        // through the second.
                        Singleton<AdsManager>.Instance.ShowAd(() =>
                        {
                            if (simulator.bonusManager.HasActiveBonus(LevelBonusId.QuestReward))
                            {
                                payout = payout * (Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.QuestReward).value + 100) / 100;
                            }
                            simulator.AddCoins(2 * payout);
                            simulator.questManager.QuestCollected(quest);
                            Init(simulator);

                            AnalyticsEvent.Custom("adWatched", new Dictionary<string, object> {
                            { "id",quest.id.ToString()},
                            });

                            Singleton<GlobalManager>.Instance.gameplayUI.coinSpawner.Spawn(transform, startPos, Singleton<GlobalManager>.Instance.gameplayUI.coinsImage.transform);
                        }, () =>
                        {
                            if (simulator.bonusManager.HasActiveBonus(LevelBonusId.QuestReward))
                            {
                                payout = payout * (Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.QuestReward).value + 100) / 100;
                            }
                            simulator.AddCoins(payout);
                            simulator.questManager.QuestCollected(quest);
                            Init(simulator);

                            AnalyticsEvent.Custom("questCollected", new Dictionary<string, object> {
                            { "id",quest.id.ToString()},
                            });

                            Singleton<GlobalManager>.Instance.gameplayUI.coinSpawner.Spawn(transform, startPos, Singleton<GlobalManager>.Instance.gameplayUI.coinsImage.transform);
                        });
                    });
                }
            }
        }
    }
    public void Update()
    {
        // Polling stops once CheckAds has found an ad ready. The next Init clears the flag and
        // polling starts again.
        if (!adsReady)
        {
            CheckAds();
        }
    }
}
