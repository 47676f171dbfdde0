/*
 * Serializable quest state with its id, progress value, difficulty, enemy and tower ids,
 * BigInteger reward and uId list.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

[Serializable]
public class QuestSaveData
{
    public QuestId id;
    public int currentValue;
    public BigInteger enemyReward;
    public int difficulty;
    public EnemyId enemyId;
    public TowerId towerId;
    public List<uint> uIds;
}
