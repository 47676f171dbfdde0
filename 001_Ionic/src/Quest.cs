/*
 * Serializable state of one quest: progress counter, difficulty index into its template's
 * requirements, reward fixed at creation, and an enemy, tower or tower-uid target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Quest
{
    public QuestId id;
    public int currentValue;
    public int difficulty;
    public System.Numerics.BigInteger enemyReward;

    //SPECIAL DATA
    public QuestTemplate template;
    public EnemyId enemyId;
    public TowerId towerId;
    public String questText;
    public List<uint> uIds;
}
