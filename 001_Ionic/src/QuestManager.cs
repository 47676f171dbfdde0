/*
 * Keeps the simulator's active quests and advances them from gameplay events. Init either rebuilds
 * quests from save data, re-deriving each template and text, or asks QuestFactory for an easy, a
 * medium and a hard quest. Each On... hook raises the counter of matching quests and calls
 * QuestCompleted once the counter reaches the requirement for that quest's difficulty;
 * QuestCompleted only refreshes the badge. QuestCollected swaps a collected quest for a new one of
 * the same difficulty in the same position.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class QuestManager
{
    /// <summary>
    /// When generated, the list is filled easy, medium, hard in that order, and QuestCollected
    /// reinserts by difficulty to keep that order.
    /// </summary>
    public List<Quest> activeQuests;
    public QuestCollection questCollection;
    GameplaySimulator simulator;
    public void Init(List<QuestSaveData> questSaveData, QuestCollection collection, GameplaySimulator sim)
    {
        simulator = sim;
        questCollection = collection;
        activeQuests = new List<Quest>();
        // A non-empty save restores the quests as stored; an empty one starts up to three new
        // quests.
        if (questSaveData.Count > 0)
        {
            for (int i = 0; i < questSaveData.Count; i++)
            {
                Quest q = new Quest();
                q.id = questSaveData[i].id;
                q.currentValue = questSaveData[i].currentValue;
                q.difficulty = questSaveData[i].difficulty;
                // Only the id is saved for the template. The text is rebuilt with the same
                // argument order QuestFactory uses.
                q.template = collection.GetQuestTemplateById(q.id);
                q.enemyId = questSaveData[i].enemyId;
                q.towerId = questSaveData[i].towerId;
                // uIds is restored so towers already counted for a distinct-tower quest stay
                // counted.
                q.uIds = questSaveData[i].uIds;
                q.enemyReward = questSaveData[i].enemyReward;
                if (q.template.id == QuestId.TapCreep || q.template.id == QuestId.SquashCreep)
                {
                    q.questText = String.Format(q.template.questText, q.template.requirement[q.difficulty], simulator.enemyCollection.GetPrefab(q.enemyId).GetComponent<EnemyController>().properties.enemyName);
                }
                else if (q.template.id == QuestId.UpgradeTower)
                {
                    q.questText = String.Format(q.template.questText, simulator.towerCollection.GetPrefab(q.towerId).GetComponent<TowerController>().properties.towerName, q.template.requirement[q.difficulty]);
                }
                else
                    q.questText = String.Format(q.template.questText, q.template.requirement[q.difficulty]);
                activeQuests.Add(q);
            }
        }
        else
        {
            // Difficulties 0, 1 and 2 index each template's requirement list. A null result is
            // skipped, which can leave fewer than three quests.
            Quest easyQuest = Singleton<QuestFactory>.Instance.GetQuest(collection,sim,0);
            if (easyQuest != null)
                activeQuests.Add(easyQuest);
            
            // Each later quest bans the ids of the quests generated before it, so the three differ.
            Quest mediumQuest = Singleton<QuestFactory>.Instance.GetQuest(collection, sim, 1, activeQuests.ConvertAll(q => q.id));
            if (mediumQuest != null)
                activeQuests.Add(mediumQuest);

            Quest hardQuest = Singleton<QuestFactory>.Instance.GetQuest(collection, sim, 2, activeQuests.ConvertAll(q => q.id));
            if (hardQuest != null)
                activeQuests.Add(hardQuest);
        }
    }
    public void OnEnemyKilled(EnemyData enemy, DamageInfo damage)
    {
        // Only kills whose damage source is a tap count toward these quests.
        if (damage.source== DamageInfo.DamageSource.Tap)
        {
            for (int i = 0; i < activeQuests.Count; i++)
            {
                if (activeQuests[i].id == QuestId.SquashCreeps)
                {
                    activeQuests[i].currentValue += 1;
                    // The check is >= and the counter keeps rising, so QuestCompleted runs again
                    // on every further matching event after the goal is met.
                    if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                    {
                        QuestCompleted(activeQuests[i].id);
                    }
                }
                // SquashCreep counts only tap kills of the enemy type chosen when the quest was
                // made.
                if (activeQuests[i].id == QuestId.SquashCreep && enemy.id == activeQuests[i].enemyId)
                {
                    activeQuests[i].currentValue += 1;
                    if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                    {
                        QuestCompleted(activeQuests[i].id);
                    }
                }
            }
        }
    }
    public void OnWaveComplete()
    {
        for (int i = 0; i < activeQuests.Count; i++)
        {
            if (activeQuests[i].id == QuestId.CompleteWaves)
            {
                activeQuests[i].currentValue++;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
        }
    }
    public void OnSpareChangeCollected()
    {
        for (int i = 0; i < activeQuests.Count; i++)
        {
            if (activeQuests[i].id == QuestId.CollectLeftoverCoins)
            {
                activeQuests[i].currentValue++;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
        }
    }
    public void OnCoinCollected()
    {
        for(int i = 0; i < activeQuests.Count; i++)
        {
            if (activeQuests[i].id == QuestId.CollectCoins)
            {
                activeQuests[i].currentValue++;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
        }
    }
    public void OnEnemyTapped(EnemyData enemy)
    {

        for (int i = 0; i < activeQuests.Count; i++)
        {
            // Undamaged means hitpoints equal maxHitpoints. Unlike the checks below, this one
            // ignores the tapped flag.
            if (activeQuests[i].id == QuestId.TapUndamagedCreeps && enemy.hitpoints == enemy.maxHitpoints)
            {
                activeQuests[i].currentValue += 1;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
            // The remaining tap quests skip enemies whose tapped flag is already set, so each
            // needs an enemy that was not tapped before.
            if (activeQuests[i].id == QuestId.TapCreep && enemy.id == activeQuests[i].enemyId && !enemy.tapped)
            {
                activeQuests[i].currentValue += 1;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
            // Air movement is read from the enemy's prefab, found by id in the simulator's enemy
            // collection.
            if (activeQuests[i].id == QuestId.TapFlyingCreeps && simulator.enemyCollection.GetPrefab(enemy.id).GetComponent<EnemyController>().properties.movement == EnemyMovementClass.Air && !enemy.tapped)
            {
                activeQuests[i].currentValue += 1;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }

            // Any enemy not tapped before counts, whatever its type.
            if (activeQuests[i].id == QuestId.TapDifferentCreeps && !enemy.tapped)
            {
                activeQuests[i].currentValue += 1;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
            if (activeQuests[i].id == QuestId.TapSummoned && enemy.summoned && !enemy.tapped)
            {
                activeQuests[i].currentValue += 1;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
            if (activeQuests[i].id == QuestId.TapFrozenCreeps && enemy.Frozen && !enemy.tapped)
            {
                activeQuests[i].currentValue += 1;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
        }
    }
    public void OnEnemyText()
    {
        for(int i = 0; i < activeQuests.Count; i++)
        {
            if(activeQuests[i].id == QuestId.TalkToCreeps)
            {
                activeQuests[i].currentValue++;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
        }
    }
    public void OnTowerUpgrade(TowerData tower)
    {
        for (int i = 0; i < activeQuests.Count; i++)
        {
            // uIds holds the unique ids of towers already counted, so upgrades of towers 4, 4 and
            // 7 raise the counter by 2.
            if (activeQuests[i].id == QuestId.UpgradeDifferentTowers && !activeQuests[i].uIds.Contains(tower.uId))
            {
                activeQuests[i].uIds.Add(tower.uId);
                activeQuests[i].currentValue++;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
        }
        for (int i = 0; i < activeQuests.Count; i++)
        {
            // This quest matches tower type, not instance, so each upgrade of any tower of that
            // type counts.
            if(activeQuests[i].id == QuestId.UpgradeTower && activeQuests[i].towerId == tower.id)
            {
                activeQuests[i].currentValue++;
                if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                {
                    QuestCompleted(activeQuests[i].id);
                }
            }
        }
    }
    public void QuestCompleted(QuestId id)
    {
        // The quest stays in activeQuests until QuestCollected removes it.
        UpdateNotification();
    }

    public void QuestCollected(Quest q)
    {
        // After this removal, activeQuests[0] and [1] are the two remaining quests, so this needs
        // three quests beforehand.
        activeQuests.Remove(q);
        // The ban list holds the collected id and both remaining ids, so the replacement repeats
        // none of them.
        Quest newQuest = Singleton<QuestFactory>.Instance.GetQuest(questCollection, simulator, q.difficulty, new List<QuestId>{ q.id, activeQuests[0].id, activeQuests[1].id });
        // Inserting at the difficulty index keeps the order. Collecting the medium quest from
        // easy, medium, hard leaves easy, hard, and the new quest goes back to index 1.
        activeQuests.Insert(q.difficulty, newQuest);
        UpdateNotification();
    }
    public void UpdateNotification()
    {
        // Quests of a simulator that isn't the active one never touch the shared badge.
        if (simulator != Singleton<GlobalManager>.Instance.activeSimulator)
            return;
        int numCompleted = 0;
        for(int i = 0; i < activeQuests.Count; i++)
        {
            if (activeQuests[i].currentValue >= activeQuests[i].template.requirement[activeQuests[i].difficulty])
                numCompleted++;
        }
        // The badge is left as it is while the quests button is inactive in the hierarchy.
        if (!Singleton<GlobalManager>.Instance.gameplayUI.questsButton.activeInHierarchy)
            return;
        // With two finished quests, for example, the badge shows 2; with none it is hidden.
        if(numCompleted > 0)
        {
            Singleton<GlobalManager>.Instance.gameplayUI.questsNotification.Show();
            Singleton<GlobalManager>.Instance.gameplayUI.questsNotificationText.text = numCompleted.ToString();
        }
        else
            Singleton<GlobalManager>.Instance.gameplayUI.questsNotification.Hide();
    }
}
