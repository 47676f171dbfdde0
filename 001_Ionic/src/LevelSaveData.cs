/*
 * Converts one level's save state to and from a JSONObject. GetJson writes the scalar fields first
 * and then arrays of towers, quests and bonuses. LoadFromJson reads the same keys back and builds
 * each list anew. The two stay compatible only while both use the same short key and the same
 * value type for each field. On load, a missing key gives zero, false, null or wave 1 instead of
 * an error, and the List, ReadBigInteger and ReadFloat helpers do the shared reading.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;

/// <summary>
/// Save record of one level, written as JSON with short keys. BigIntegers and floats are saved as
/// strings, as GameSaveData does with rubies.
/// </summary>
public class LevelSaveData
{
    public string id;
    public int waveNumber;
    public BigInteger coins;
    public BigInteger hitPoints;
    public BigInteger enemyReward;
    public BigInteger idleIncome;
    public float secondsToCollect;
    public string idleIncomeCollectTimestamp;
    public bool started;
    public bool unlocked;
    public List<TowerSaveData> towerData;
    public List<QuestSaveData> questData;
    public List<BonusSaveData> bonusData;

    /// <summary>
    /// Enums are saved as their int values, and BigIntegers as decimal strings, so values beyond
    /// long still fit. A null list is saved as an empty array.
    /// </summary>
    public JSONObject GetJson()
    {
        JSONObject data = new JSONObject();
        data.AddField("id", id);
        data.AddField("w", waveNumber);
        data.AddField("c", coins.ToString());
        data.AddField("hp", hitPoints.ToString());
        data.AddField("er", enemyReward.ToString());
        data.AddField("ii", idleIncome.ToString());
        // "R" with the invariant culture writes a float that parses back to the same value, with a
        // dot as the decimal separator in every locale. ReadFloat parses it with the same culture.
        data.AddField("stc", secondsToCollect.ToString("R", CultureInfo.InvariantCulture));
        // Left out when unset, so a load reads it back as null.
        if (idleIncomeCollectTimestamp != null)
            data.AddField("iit", idleIncomeCollectTimestamp);
        data.AddField("s", started);
        data.AddField("u", unlocked);

        JSONObject towers = new JSONObject();
        // The null test is part of the loop condition, so a null towerData writes an empty array
        // instead of throwing.
        for (int i = 0; towerData != null && i < towerData.Count; i++)
        {
            TowerSaveData t = towerData[i];
            JSONObject tower = new JSONObject();
            tower.AddField("s", t.slotId);
            // Enum members are stored by number, so renumbering TowerId, TargetingMode or
            // EnemyMovementClass changes what an existing save loads as.
            tower.AddField("id", (int)t.id);
            tower.AddField("t", (int)t.targeting);
            tower.AddField("st", (int)t.selectedTargeting);
            tower.AddField("l", t.level.ToString());
            tower.AddField("d", t.damage.ToString());
            tower.AddField("up", t.upgradePrice.ToString());
            tower.AddField("tv", t.totalValue.ToString());
            tower.AddField("r", t.range.ToString("R", CultureInfo.InvariantCulture));
            // The uint is written as a long so its full range fits, and the loader casts it back
            // to uint.
            tower.AddField("uId", (long)t.uId);
            towers.Add(tower);
        }
        data.AddField("towers", towers);

        JSONObject quests = new JSONObject();
        for (int i = 0; questData != null && i < questData.Count; i++)
        {
            QuestSaveData q = questData[i];
            JSONObject quest = new JSONObject();
            quest.AddField("id", (int)q.id);
            quest.AddField("v", q.currentValue);
            quest.AddField("er", q.enemyReward.ToString());
            quest.AddField("d", q.difficulty);
            quest.AddField("e", (int)q.enemyId);
            quest.AddField("t", (int)q.towerId);
            // The key is written only for a non-null list. A null list loads back as null, and an
            // empty list loads back as empty, because HasField is still true for it.
            if (q.uIds != null)
            {
                JSONObject uIds = new JSONObject();
                for (int j = 0; j < q.uIds.Count; j++)
                {
                    JSONObject uId = new JSONObject();
                    uId.AddField("uId", (long)q.uIds[j]);
                    uIds.Add(uId);
                }
                quest.AddField("uIds", uIds);
            }
            quests.Add(quest);
        }
        data.AddField("quests", quests);

        JSONObject bonuses = new JSONObject();
        for (int i = 0; bonusData != null && i < bonusData.Count; i++)
        {
            JSONObject bonus = new JSONObject();
            bonus.AddField("id", (int)bonusData[i].id);
            bonuses.Add(bonus);
        }
        data.AddField("bonuses", bonuses);

        return data;
    }

    /// <summary>
    /// Each field falls back to a default when its key is absent, so a partial save still loads.
    /// </summary>
    public void LoadFromJson(JSONObject data)
    {
        int number;
        long bigNumber;

        data.GetField(out id, "id", null);
        // A level with no saved wave starts at wave 1, not 0.
        data.GetField(out waveNumber, "w", 1);
        coins = ReadBigInteger(data, "c");
        hitPoints = ReadBigInteger(data, "hp");
        enemyReward = ReadBigInteger(data, "er");
        idleIncome = ReadBigInteger(data, "ii");
        secondsToCollect = ReadFloat(data, "stc");
        // The default is null, matching GetJson leaving the key out when it is unset.
        data.GetField(out idleIncomeCollectTimestamp, "iit", null);
        data.GetField(out started, "s", false);
        data.GetField(out unlocked, "u", false);

        // The lists are replaced rather than appended to, so loading twice into one object does
        // not duplicate entries.
        towerData = new List<TowerSaveData>();
        foreach (JSONObject tower in List(data, "towers"))
        {
            TowerSaveData t = new TowerSaveData();
            tower.GetField(out t.slotId, "s", 0);
            tower.GetField(out number, "id", 0);
            t.id = (TowerId)number;
            tower.GetField(out number, "t", 0);
            t.targeting = (TargetingMode)number;
            tower.GetField(out number, "st", 0);
            t.selectedTargeting = (EnemyMovementClass)number;
            t.level = ReadBigInteger(tower, "l");
            t.damage = ReadBigInteger(tower, "d");
            t.upgradePrice = ReadBigInteger(tower, "up");
            t.totalValue = ReadBigInteger(tower, "tv");
            t.range = ReadFloat(tower, "r");
            tower.GetField(out bigNumber, "uId", 0);
            t.uId = (uint)bigNumber;
            towerData.Add(t);
        }

        questData = new List<QuestSaveData>();
        foreach (JSONObject quest in List(data, "quests"))
        {
            QuestSaveData q = new QuestSaveData();
            quest.GetField(out number, "id", 0);
            q.id = (QuestId)number;
            quest.GetField(out q.currentValue, "v", 0);
            q.enemyReward = ReadBigInteger(quest, "er");
            quest.GetField(out q.difficulty, "d", 0);
            quest.GetField(out number, "e", 0);
            q.enemyId = (EnemyId)number;
            quest.GetField(out number, "t", 0);
            q.towerId = (TowerId)number;
            // HasField separates a saved list from one that was null when saved, so q.uIds stays
            // null in the second case.
            if (quest.HasField("uIds"))
            {
                q.uIds = new List<uint>();
                foreach (JSONObject uId in List(quest, "uIds"))
                {
                    uId.GetField(out bigNumber, "uId", 0);
                    q.uIds.Add((uint)bigNumber);
                }
            }
            questData.Add(q);
        }

        bonusData = new List<BonusSaveData>();
        foreach (JSONObject bonus in List(data, "bonuses"))
        {
            BonusSaveData b = new BonusSaveData();
            bonus.GetField(out number, "id", 0);
            b.id = (LevelBonusId)number;
            bonusData.Add(b);
        }
    }

    /// <summary>
    /// An empty array is saved as null, so a missing or null list reads as empty.
    /// </summary>
    static List<JSONObject> List(JSONObject data, string key)
    {
        JSONObject field = data.GetField(key);
        if (field == null || field.list == null)
            return new List<JSONObject>();
        return field.list;
    }

    static BigInteger ReadBigInteger(JSONObject data, string key)
    {
        string text;
        BigInteger value;
        // A missing key gives "0", and a failed TryParse leaves the out value at zero, so bad text
        // also reads as 0.
        data.GetField(out text, key, "0");
        BigInteger.TryParse(text, out value);
        return value;
    }

    static float ReadFloat(JSONObject data, string key)
    {
        string text;
        float value;
        data.GetField(out text, key, "0");
        // NumberStyles.Float accepts the exponent form that "R" can produce for small values, such
        // as 1E-05.
        float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        return value;
    }
}
