/*
 * A singleton that holds every purchased upgrade level. A value of -1 means the upgrade has not
 * been bought, and any other value indexes that upgrade's tier list in upgradesData. Each getter
 * turns a level into the tier's value, or into a neutral default when nothing is owned. Load and
 * GetJson save and restore all fifteen levels under short JSON keys.
 */
using DoozyUI;
using UnityEngine;

public class UpgradesManager : Singleton<UpgradesManager>
{
    public UpgradesData upgradesData;

    /// <summary>
    /// Each level must stay below the length of its matching upgradesData list, because the getters
    /// index that list directly.
    /// </summary>
    public int instakillLevel = -1;
    public int stunLevel = -1;
    public int coldFingersLevel = -1;
    public int teleportationLevel = -1;
    public int knockbackLevel = -1;
    public int rubyThiefLevel = -1;
    public int coinThiefLevel = -1;
    public int pierceLevel = -1;

    public int towerDamageLevel = -1;
    /// <summary>
    /// These levels, and idleIncomeCollectLevel, are saved and loaded but have no getter in this
    /// class.
    /// </summary>
    public int towerDiscountLevel = -1;
    public int towerCriticalChanceLevel = -1;
    public int towerCriticalMultiplierLevel = -1;

    public int enemyRewardLevel = -1;
    public int idleIncomeLevel = -1;
    public int idleIncomeCollectLevel = -1;

    /// <summary>
    /// The getters all follow the same pattern: at level -1 they return a neutral default, and
    /// otherwise they return the tier's value.
    /// </summary>
    public float GetInstakillChance()
    {
        if (instakillLevel > -1)
            return upgradesData.tapInstakill[instakillLevel].chance;
        else
            return 0;
    }
    
    public float GetStunChance()
    {
        if (stunLevel > -1)
            return upgradesData.tapStun[stunLevel].chance;
        else
            return 0;
    }

    public float GetColdFingersChance()
    {
        if (coldFingersLevel > -1)
            return upgradesData.tapColdFingers[coldFingersLevel].chance;
        else
            return 0;
    }

    public float GetTeleportationChance()
    {
        if (teleportationLevel > -1)
            return upgradesData.tapTeleportation[teleportationLevel].chance;
        else
            return 0;
    }

    public float GetKnockBackChance()
    {
        if (knockbackLevel > -1)
            return upgradesData.tapKnockback[knockbackLevel].chance;
        else
            return 0;
    }

    public float GetRubyThiefChance()
    {
        if (rubyThiefLevel > -1)
            return upgradesData.tapThiefTouchRubies[rubyThiefLevel].chance;
        else
            return 0;
    }

    public float GetCoinThiefChance()
    {
        if (coinThiefLevel > -1)
            return upgradesData.tapThiefTouchCoins[coinThiefLevel].chance;
        else
            return 0;
    }

    /// <summary>
    /// With no pierce tier owned, a tap affects 1 enemy. That is why the default here is 1 rather
    /// than 0.
    /// </summary>
    public int GetNumPierces()
    {
        if (pierceLevel > -1)
            return upgradesData.tapPierce[pierceLevel].numEnemies;
        else
            return 1;
    }

    public float GetCriticalChance()
    {
        if (towerCriticalChanceLevel > -1)
            return upgradesData.towerCriticalChance[towerCriticalChanceLevel].chance;
        else
            return 0;
    }

    /// <summary>
    /// Without an upgrade, critical hits still multiply by 2.
    /// </summary>
    public long GetCriticalMultiplier()
    {
        if (towerCriticalMultiplierLevel > -1)
            return upgradesData.towerCriticalMultiplier[towerCriticalMultiplierLevel].multiplier;
        else
            return 2;
    }

    /// <summary>
    /// The tier's increase is returned as a long, and 0 means no reward bonus.
    /// </summary>
    public long GetEnemyRewardMultiplier()
    {
        if (enemyRewardLevel > -1)
            return upgradesData.enemyReward[enemyRewardLevel].increase;
        else
            return 0;
    }

    public long GetIdleIncomeMultiplier()
    {
        if (idleIncomeLevel > -1)
            return upgradesData.idleIncome[idleIncomeLevel].increase;
        else
            return 0;
    }

    

    

    /// <summary>
    /// A null string leaves every level unchanged.
    /// </summary>
    public void Load(string upgrades)
    {
        if (upgrades != null)
        {
            JSONObject json = new JSONObject(upgrades);
            // The -1 passed with each key is the fallback used when that key is missing, which
            // treats absent upgrades as not purchased.
            json.GetField(out instakillLevel, "ik", -1);
            json.GetField(out stunLevel, "st", -1);
            json.GetField(out coldFingersLevel, "cf", -1);
            json.GetField(out teleportationLevel, "tp", -1);
            json.GetField(out knockbackLevel, "kb", -1);
            json.GetField(out rubyThiefLevel, "rt", -1);
            json.GetField(out coinThiefLevel, "ct", -1);
            json.GetField(out pierceLevel, "pi", -1);
            
            json.GetField(out towerDamageLevel, "tDm", -1);
            json.GetField(out towerDiscountLevel, "tDi", -1);

            json.GetField(out towerCriticalChanceLevel, "tCC", -1);
            json.GetField(out towerCriticalMultiplierLevel, "tCM", -1);

            json.GetField(out enemyRewardLevel, "er", -1);
            json.GetField(out idleIncomeLevel, "ii", -1);
            json.GetField(out idleIncomeCollectLevel, "ic", -1);
        }
    }

    /// <summary>
    /// Writes the same fifteen keys that Load reads, so a save and load round trip keeps every
    /// level. Renaming a key in only one of the two methods would reset that upgrade to -1 on the
    /// next load.
    /// </summary>
    public JSONObject GetJson()
    {
        JSONObject json = new JSONObject();

        json.AddField("ik", instakillLevel);
        json.AddField("st", stunLevel);
        json.AddField("cf", coldFingersLevel);
        json.AddField("tp", teleportationLevel);
        json.AddField("kb", knockbackLevel);
        json.AddField("rt", rubyThiefLevel);
        json.AddField("ct", coinThiefLevel);
        json.AddField("pi", pierceLevel);

        json.AddField("tDm", towerDamageLevel);
        json.AddField("tDi", towerDiscountLevel);

        json.AddField("tCC", towerCriticalChanceLevel);
        json.AddField("tCM", towerCriticalMultiplierLevel);

        json.AddField("er", enemyRewardLevel);
        json.AddField("ii", idleIncomeLevel);
        json.AddField("ic", idleIncomeCollectLevel);

        return json;
    }
}
