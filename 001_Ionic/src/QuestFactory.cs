/*
 * Builds one random quest for a simulator at a given difficulty. Candidates are templates unlocked
 * by the current wave and absent from the ban list. The flying-creep quest is dropped when no
 * unlocked spawn rule brings an air enemy, and the tower-upgrade quest is dropped when no towers
 * exist. A template is then picked uniformly, given a target enemy or tower where it needs one,
 * and its text is formatted with the requirement for that difficulty. Null is returned when no
 * candidate remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestFactory : Singleton<QuestFactory>
{
    public Quest GetQuest(QuestCollection questCollection, GameplaySimulator simulator, int diff, List<QuestId> banlist = null)
    {
        List<QuestId> possibleQuests = new List<QuestId>();
        for (int i = 0; i < questCollection.quests.Count; i++)
        {
            if (questCollection.quests[i].levelUnlock <= simulator.CurrentWave)
            {
                if (banlist != null)
                {
                    if (!banlist.Contains(questCollection.quests[i].id))
                        possibleQuests.Add(questCollection.quests[i].id);
                }
                else
                    possibleQuests.Add(questCollection.quests[i].id);
            }
        }

        bool hasAirEnemy = false;
        for (int i = 0; i < simulator.levelData.spawners.Count; i++)
        {
            for (int j = 0; j < simulator.levelData.spawners[i].spawnRules.rules.Count; j++)
            {
                SpawnRule rule = simulator.levelData.spawners[i].spawnRules.rules[j];
                // Uses "<=", as enemy choice below does, so an air enemy unlocking this very wave
                // enables the flying quest.
                if (rule.levelUnlock <= simulator.CurrentWave)
                {
                    if (simulator.enemyCollection.GetPrefab(rule.enemyId).GetComponent<EnemyController>().properties.movement == EnemyMovementClass.Air)
                        hasAirEnemy = true;
                }
            }
        }
        if (!hasAirEnemy)
            possibleQuests.Remove(QuestId.TapFlyingCreeps);

        if(possibleQuests.Contains(QuestId.UpgradeTower))
        {
            if (simulator.GetTowerControllers().Count == 0)
                possibleQuests.Remove(QuestId.UpgradeTower);
        }

        if (possibleQuests.Count > 0)
        {
            QuestTemplate questTemplate = questCollection.GetQuestTemplateById(possibleQuests[UnityEngine.Random.Range(0, possibleQuests.Count)]);
            // The reward is taken from the simulator's enemy reward when the quest is made, and
            // QuestManager restores it from save rather than recomputing it.
            Quest quest = new Quest {id = questTemplate.id, currentValue = 0, difficulty = diff, template = questTemplate, uIds = new List<uint>(), enemyReward = simulator.GetEnemyReward() };
            if(quest.template.id == QuestId.TapCreep || quest.template.id == QuestId.SquashCreep)
            {
                // Each unlocked enemy id is listed once, however many rules spawn it, so every
                // enemy type is equally likely.
                List<EnemyId> possibleEnemies = new List<EnemyId>();
                for (int i = 0; i < simulator.levelData.spawners.Count; i++)
                {
                    for (int j = 0; j < simulator.levelData.spawners[i].spawnRules.rules.Count; j++)
                    {
                        SpawnRule rule = simulator.levelData.spawners[i].spawnRules.rules[j];

                        if (!possibleEnemies.Contains(rule.enemyId))
                        {
                            if (rule.levelUnlock <= simulator.CurrentWave)
                                possibleEnemies.Add(rule.enemyId);
                        }
                    }
                }
                // Random.Range with int arguments excludes its upper bound, so every index of the
                // list can be picked.
                quest.enemyId = possibleEnemies[UnityEngine.Random.Range(0, possibleEnemies.Count)];
                // For enemy quests the template text takes the requirement as {0} and the enemy
                // name as {1}.
                quest.questText = String.Format(quest.template.questText, quest.template.requirement[quest.difficulty], simulator.enemyCollection.GetPrefab(quest.enemyId).GetComponent<EnemyController>().properties.enemyName);
            }
            else if (quest.template.id == QuestId.UpgradeTower)
            {
                List<TowerId> possibleTowers= new List<TowerId>();
                var towers = simulator.GetTowerControllers();
                // Tower ids are deduplicated the same way, giving each built tower type one equal
                // chance.
                for(int i = 0; i < towers.Count; i++)
                {
                    if(!possibleTowers.Contains(towers[i].id))
                    {
                        possibleTowers.Add(towers[i].id);
                    }
                }
                // The list is non-empty here, because UpgradeTower was removed from the candidates
                // when no towers existed.
                quest.towerId = possibleTowers[UnityEngine.Random.Range(0, possibleTowers.Count)];
                // Here the argument order flips: the tower name is {0} and the requirement {1}.
                quest.questText = String.Format(quest.template.questText, simulator.towerCollection.GetPrefab(quest.towerId).GetComponent<TowerController>().properties.towerName, quest.template.requirement[quest.difficulty]);
            }
            else
                quest.questText = String.Format(quest.template.questText, quest.template.requirement[quest.difficulty]);
            return quest;
        }
        // Callers must handle null, which is returned when every candidate was filtered out.
        return null;
    }
}
