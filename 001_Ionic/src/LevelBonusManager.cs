/*
 * Tracks the randomly chosen level bonuses for one simulator. Init rebuilds activeBonuses from
 * saved ids, taking each value and description from the bonus collection. CheckAndActivateBonus
 * adds a bonus when the wave reaches the next unlock threshold in GlobalSettings. ActivateNewBonus
 * and ReplaceBonus draw a random id that is not already active, and HasActiveBonus and GetBonus
 * look bonuses up by id. Init must run first because it creates the list and stores the
 * collection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelBonusManager
{
    private GameplaySimulator simulator;
    private LevelBonusCollection bonusCollection;

    /// <summary>
    /// Order matters: index i is bonus slot i, and ReplaceBonus keeps that by reinserting at the
    /// same index.
    /// </summary>
    public List<LevelBonus> activeBonuses;

    public void Init(List<BonusSaveData> bonusSaveData, LevelBonusCollection collection, GameplaySimulator sim)
    {
        simulator = sim;
        bonusCollection = collection;

        activeBonuses = new List<LevelBonus>();

        if (bonusSaveData != null && bonusSaveData.Count > 0)
        {
            for (int i = 0; i < bonusSaveData.Count; i++)
            {
                LevelBonus bonus = new LevelBonus();
                bonus.bonusId = bonusSaveData[i].id;
                // Only the id comes from the save; the value and text are taken from the current
                // template.
                bonus.value = bonusCollection.GetTemplateById(bonus.bonusId).value;

                // The template description is a format string that receives the value as {0}. For
                // example, "+{0}% damage" with value 15 gives "+15% damage".
                bonus.description = String.Format(bonusCollection.GetTemplateById(bonus.bonusId).description, bonus.value);

                activeBonuses.Add(bonus);
            }
        }
    }

    /// <summary>
    /// Adds at most one bonus per call. With unlocks 100, 200 and 300 and no active bonus, wave 250
    /// adds only the first bonus; a later call at wave 250 adds the second.
    /// </summary>
    public void CheckAndActivateBonus(int wave)
    {
        if(activeBonuses.Count == 3)
            return;
        
        if (wave >= Singleton<GlobalManager>.Instance.settings.bonusWaveUnlock[0] && activeBonuses.Count < 1)
        {
            ActivateNewBonus();
            return;
        }
        if (wave >= Singleton<GlobalManager>.Instance.settings.bonusWaveUnlock[1] && activeBonuses.Count < 2)
        {
            ActivateNewBonus();
            return;
        }
        if (wave >= Singleton<GlobalManager>.Instance.settings.bonusWaveUnlock[2] && activeBonuses.Count < 3)
        {
            ActivateNewBonus();
        }
    }

    /// <summary>
    /// Precondition: at least one template id must not be active yet, or indexing the empty
    /// candidate list at 0 throws.
    /// </summary>
    public LevelBonus ActivateNewBonus()
    {
        List<LevelBonusId> possibleBonuses = new List<LevelBonusId>();

        for (int i = 0; i < bonusCollection.bonuses.Count; i++)
        {
            LevelBonusId bonusId = bonusCollection.bonuses[i].bonusId;

            bool foundMatch = false;

            for (int j = 0; j < activeBonuses.Count; j++)
            {
                if (activeBonuses[j].bonusId == bonusId)
                {
                    foundMatch = true;
                }
            }

            if (!foundMatch)
                possibleBonuses.Add(bonusId);
        }


        // Random.Range with int bounds excludes the maximum, so each candidate index from 0 to
        // Count-1 is equally likely.
        LevelBonusId newBonusId = possibleBonuses[UnityEngine.Random.Range(0, possibleBonuses.Count)];
        LevelBonus bonus = new LevelBonus();
        bonus.bonusId = newBonusId;
        bonus.value = bonusCollection.GetTemplateById(bonus.bonusId).value;
        bonus.description = String.Format(bonusCollection.GetTemplateById(bonus.bonusId).description, bonus.value);


        activeBonuses.Add(bonus);

        return bonus;
    }

    /// <summary>
    /// Replaces the bonus at list index replaceId with a random id that is not currently active, so
    /// the replaced id itself cannot be drawn.
    /// </summary>
    public LevelBonus ReplaceBonus(int replaceId)
    {
        List<LevelBonusId> possibleBonuses = new List<LevelBonusId>();

        for (int i = 0; i < bonusCollection.bonuses.Count; i++)
        {
            LevelBonusId bonusId = bonusCollection.bonuses[i].bonusId;

            bool foundMatch = false;

            for (int j = 0; j < activeBonuses.Count; j++)
            {
                if (activeBonuses[j].bonusId == bonusId)
                {
                    foundMatch = true;
                }
            }

            if (!foundMatch)
                possibleBonuses.Add(bonusId);
        }

        possibleBonuses.Remove(activeBonuses[replaceId].bonusId);

        LevelBonusId newBonusId = possibleBonuses[UnityEngine.Random.Range(0, possibleBonuses.Count)];
        LevelBonus bonus = new LevelBonus();
        bonus.bonusId = newBonusId;
        bonus.value = bonusCollection.GetTemplateById(bonus.bonusId).value;
        bonus.description = String.Format(bonusCollection.GetTemplateById(bonus.bonusId).description, bonus.value);

        // Removing and then inserting at the same index keeps the other slots in their order.
        activeBonuses.RemoveAt(replaceId);
        activeBonuses.Insert(replaceId, bonus);

        return bonus;
    }

    /// <summary>
    /// Linear scans over activeBonuses. GetBonus returns null when the id is not active.
    /// </summary>
    public bool HasActiveBonus(LevelBonusId id)
    {
        for (int i = 0; i < activeBonuses.Count; i++)
        {
            if (activeBonuses[i].bonusId == id)
            {
                return true;
            }
        }

        return false;
    }

    public LevelBonus GetBonus(LevelBonusId id)
    {
        for (int i = 0; i < activeBonuses.Count; i++)
        {
            if (activeBonuses[i].bonusId == id)
            {
                return activeBonuses[i];
            }
        }

        return null;
    }
}
