/*
 * Holds the player's saved progress: coins, gems, damage, current and max level, kills, the
 * tutorial flag, five cooldown timestamps and the placed towers. Each public setter raises
 * OnGameDataUpdated. Setters for coins and gems also report gains and spending to an
 * AchievementData found in the scene. Init must run first, because it stores the Progression that
 * Erase and both loaders read baseDamage from. Progress goes out as one JSON object, either to the
 * PlayerPrefs key "gamedata" or to gamedata.save under Application.persistentDataPath. It comes
 * back by the matching loader, which writes fields directly and so raises no event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameData : MonoBehaviour, ISaveData
{
    /// <summary>
    /// Subscribers re-read whatever values they show when this fires. Numeric and flag setters
    /// raise it only on an actual change. Timestamp and TowerList setters raise it on every
    /// assignment.
    /// </summary>
    public delegate void GameDataUpdated();
    public event GameDataUpdated OnGameDataUpdated;

    /// <summary>
    /// One placed tower as stored in the save: type id, upgrade level, grid cell and targeting
    /// settings. Its JSON keys are type, level, x, y, targetingType and targetingMode.
    /// </summary>
    [System.Serializable]
    public class TowerData
    {
        public int type;
        public long level;
        public int posX;
        public int posY;
        public int targetingType;
        public int targetingMode;
    }

    private long coins;

    /// <summary>
    /// Timestamps are held as strings so they go into JSON as-is; they are written in the
    /// round-trip (ISO 8601) format, which the getter parses in any culture.
    /// </summary>
    public System.DateTime IdleIncomeTimestamp
    {
        // If this is read before Init or a load has set the string, Parse receives null and
        // throws.
        get
        {
            return System.DateTime.Parse(idleIncomeTimestamp);
        }
        set
        {
            // The event is raised even when the new instant equals the stored one.
            idleIncomeTimestamp = value.ToString("o");
            if (OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    public System.DateTime FreeUpgradeTimestamp
    {
        get
        {
            return System.DateTime.Parse(freeUpgradeTimestamp);
        }
        set
        {
            freeUpgradeTimestamp = value.ToString("o");
            if (OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    public System.DateTime AdUpgradeTimestamp
    {
        get
        {
            return System.DateTime.Parse(adUpgradeTimestamp);
        }
        set
        {
            adUpgradeTimestamp = value.ToString("o");
            if (OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    /// <summary>
    /// Backs moneyAdTimestamp, which is saved under the key "moneyUpgrade".
    /// </summary>
    public System.DateTime MoneAdTimestamp
    {
        get
        {
            return System.DateTime.Parse(moneyAdTimestamp);
        }
        set
        {
            moneyAdTimestamp = value.ToString("o");
            if (OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    public System.DateTime GemAdTimestamp
    {
        get
        {
            return System.DateTime.Parse(gemAdTimestamp);
        }
        set
        {
            gemAdTimestamp = value.ToString("o");
            if (OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    private long gems;
    private long damage;
    private long currentLevel;
    private long maxLevel;
    private long kills;
    private bool tutorialDone;
    /// <summary>
    /// These cooldown strings default to new DateTime(), which is year one. A check such as (Now -
    /// timestamp) &gt; limit is therefore true at once, so the offer is available on a fresh
    /// profile.
    /// </summary>
    private string freeUpgradeTimestamp;
    private string adUpgradeTimestamp;
    private string idleIncomeTimestamp;
    private string moneyAdTimestamp;
    private string gemAdTimestamp;
    private List<TowerData> towerList;

    /// <summary>
    /// Assigned only in Init. Erase, LoadFromPlayerPrefs and LoadFromFile all read baseDamage from
    /// it, so calling them before Init dereferences null.
    /// </summary>
    private Progression baseValues;
    public long Kills
    {
        get { return kills; }
        set
        {
            // Example: setting Kills from 5 to 5 stores the value but raises no event; setting it
            // to 6 raises one.
            bool diferent = false;
            if (kills != value)
            {
                diferent = true;
            }
            kills = value;
            if (diferent && OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    public bool TutorialDone
    {
        get { return tutorialDone; }
        set
        {
            bool diferent = false;
            if (tutorialDone != value)
            {
                diferent = true;
            }
            tutorialDone = value;
            if (diferent && OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    public long MaxLevel
    {
        get { return maxLevel; }
        set
        {
            bool diferent = false;
            if (maxLevel != value)
            {
                diferent = true;
            }
            maxLevel = value;
            if (diferent && OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    public long Damage
    {
        get { return damage; }
        set
        {
            bool diferent = false;
            if (damage != value)
            {
                diferent = true;
            }
            damage = value;
            if (diferent && OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    public long CurrentLevel
    {
        get { return currentLevel; }
        set
        {
            bool diferent = false;
            if (currentLevel != value)
            {
                diferent = true;
            }
            currentLevel = value;
            if (diferent && OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }
    public long Coins
    {
        get { return coins; }
        set
        {
            // Only increases are reported. Going from 50 to 80 coins adds 30 to "coinsCollected",
            // while spending coins reports nothing. The scene is searched on each increase, and
            // the report is skipped if no AchievementData exists.
            if(value > coins)
            {
                AchievementData achievementData = FindObjectOfType<AchievementData>();
                if(achievementData != null)
                {
                    achievementData.Add("coinsCollected", value - coins);
                }
            }
            bool diferent = false;
            if (coins != value)
            {
                diferent = true;
            }
            coins = value;
            if (diferent && OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    public long Gems
    {
        get { return gems; }
        set
        {
            // Only decreases are reported. Going from 300 to 250 gems adds 50 to "gemsSpent".
            if(value < gems)
            {
                AchievementData achievementData = FindObjectOfType<AchievementData>();
                if (achievementData != null)
                {
                    achievementData.Add("gemsSpent", gems - value);
                }
            }
            bool diferent = false;
            if (gems != value)
            {
                diferent = true;
            }
            gems = value;
            if (diferent && OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    public List<TowerData> TowerList
    {
        get { return towerList; }
        // The event fires only when the list is replaced. Adding to or editing the existing list
        // in place raises nothing.
        set {
            towerList = value;
            if (OnGameDataUpdated != null)
            {
                OnGameDataUpdated();
            }
        }
    }

    /// <summary>
    /// Sets up a fresh profile: level 1, 0 coins, 300 gems and damage taken from the progression
    /// values. The idle-income timestamp is set to now, so idle income counts only from this
    /// moment. The other cooldowns are left at year one.
    /// </summary>
    public void Init(Progression values)
    {
        baseValues = values;
        currentLevel = 1;
        maxLevel = 1;
        coins = 0;
        gems = 300;
        kills = 0;
        tutorialDone = false;
        damage = baseValues.baseDamage;
        freeUpgradeTimestamp = new System.DateTime().ToString("o");
        adUpgradeTimestamp = new System.DateTime().ToString("o");
        moneyAdTimestamp = new System.DateTime().ToString("o");
        gemAdTimestamp = new System.DateTime().ToString("o");
        idleIncomeTimestamp = System.DateTime.Now.ToString("o");
        towerList = new List<TowerData>();
    }

    /// <summary>
    /// Resets to the same defaults as Init, apart from keeping baseValues, and deletes the
    /// PlayerPrefs save. A save file on disk is left in place. Fields are assigned directly, so no
    /// update event is raised.
    /// </summary>
    public void Erase()
    {
        PlayerPrefs.DeleteKey("gamedata");
        currentLevel = 1;
        maxLevel = 1;
        coins = 0;
        gems = 300;
        kills = 0;
        tutorialDone = false;
        damage = baseValues.baseDamage;
        freeUpgradeTimestamp = new System.DateTime().ToString("o");
        adUpgradeTimestamp = new System.DateTime().ToString("o");
        moneyAdTimestamp = new System.DateTime().ToString("o");
        gemAdTimestamp = new System.DateTime().ToString("o");
        idleIncomeTimestamp = System.DateTime.Now.ToString("o");
        towerList = new List<TowerData>();
    }

    /// <summary>
    /// Builds the whole save as one JSON object. Some values come through getters and some straight
    /// from fields, which yields the same numbers because the getters have no side effects.
    /// </summary>
    private JSONObject BuildJson()
    {
        JSONObject obj = new JSONObject();
        obj.AddField("coins", Coins);
        obj.AddField("gems", Gems);
        obj.AddField("damage", damage);
        obj.AddField("currentLevel", CurrentLevel);
        obj.AddField("maxLevel", MaxLevel);
        obj.AddField("kills", kills);
        obj.AddField("tutorialDone", tutorialDone);
        obj.AddField("freeUpgrade", freeUpgradeTimestamp);
        obj.AddField("adUpgrade", adUpgradeTimestamp);
        obj.AddField("moneyUpgrade", moneyAdTimestamp);
        obj.AddField("gemAd", gemAdTimestamp);
        obj.AddField("idleIncome", idleIncomeTimestamp);
        JSONObject towers_json = new JSONObject();
        // Each tower becomes an object appended to towers_json. With no towers the loop is
        // skipped, and the loaders' null check on list handles that empty entry.
        if (towerList.Count > 0)
        {
            for (int i = 0; i < towerList.Count; i++)
            {
                JSONObject tower_json = new JSONObject();
                tower_json.AddField("type", towerList[i].type);
                tower_json.AddField("level", towerList[i].level);
                tower_json.AddField("x", towerList[i].posX);
                tower_json.AddField("y", towerList[i].posY);
                tower_json.AddField("targetingType", towerList[i].targetingType);
                tower_json.AddField("targetingMode", towerList[i].targetingMode);
                towers_json.Add(tower_json);
            }
        }
        obj.AddField("towers", towers_json);
        return obj;
    }

    /// <summary>
    /// Produces the same tower array that BuildJson stores under "towers", without the rest of the
    /// save.
    /// </summary>
    public JSONObject BuildTowersList()
    {
        JSONObject towers_json = new JSONObject();
        if (towerList.Count > 0)
        {
            for (int i = 0; i < towerList.Count; i++)
            {
                JSONObject tower_json = new JSONObject();
                tower_json.AddField("type", towerList[i].type);
                tower_json.AddField("level", towerList[i].level);
                tower_json.AddField("x", towerList[i].posX);
                tower_json.AddField("y", towerList[i].posY);
                tower_json.AddField("targetingType", towerList[i].targetingType);
                tower_json.AddField("targetingMode", towerList[i].targetingMode);
                towers_json.Add(tower_json);
            }
        }
        return towers_json;
    }

    public void SaveToPlayerPrefs()
    {
        JSONObject obj = BuildJson();
        PlayerPrefs.SetString("gamedata", obj.ToString());
        // Reads the string back from PlayerPrefs, so the log shows what was actually stored.
        Debug.Log(PlayerPrefs.GetString("gamedata"));
    }

    /// <summary>
    /// The save is read before Erase, which deletes its key; Erase then leaves fresh defaults, so
    /// a missing or empty save does not keep stale values.
    /// </summary>
    public void LoadFromPlayerPrefs()
    {
        string json = PlayerPrefs.GetString("gamedata");
        Erase();
        if (!System.String.IsNullOrEmpty(json))
        {
            // Loaded values go straight into the backing fields, bypassing the setters, so no
            // update event fires and no achievements are counted.
            JSONObject obj = new JSONObject(json);
            // The third argument is the fallback for an absent key. A save without "coins", for
            // example, loads 100 coins.
            obj.GetField(out coins, "coins", 100);
            obj.GetField(out gems, "gems", 300);
            obj.GetField(out damage, "damage", baseValues.baseDamage);
            obj.GetField(out currentLevel, "currentLevel", 1);
            obj.GetField(out maxLevel, "maxLevel", 1);
            obj.GetField(out kills, "kills", 0);
            obj.GetField(out tutorialDone, "tutorialDone", false);
            obj.GetField(out freeUpgradeTimestamp, "freeUpgrade", new System.DateTime().ToString("o"));
            obj.GetField(out adUpgradeTimestamp, "adUpgrade", new System.DateTime().ToString("o"));
            obj.GetField(out moneyAdTimestamp, "moneyUpgrade", new System.DateTime().ToString("o"));
            obj.GetField(out gemAdTimestamp, "gemAd", new System.DateTime().ToString("o"));
            obj.GetField(out idleIncomeTimestamp, "idleIncome", System.DateTime.Now.ToString("o"));
            JSONObject towers_json = obj.GetField("towers");
            // The list is rebuilt from scratch, so loading replaces the towers rather than adding
            // to them.
            towerList = new List<TowerData>();
            if (towers_json.list != null)
            {
                foreach (JSONObject tower_json in towers_json.list)
                {
                    TowerData td = new TowerData();
                    // A tower entry missing type or position loads with -1 there, and a missing
                    // level loads as 1.
                    tower_json.GetField(out td.type, "type", -1);
                    tower_json.GetField(out td.level, "level", 1);
                    tower_json.GetField(out td.posX, "x", -1);
                    tower_json.GetField(out td.posY, "y", -1);
                    tower_json.GetField(out td.targetingType, "targetingType", 0);
                    tower_json.GetField(out td.targetingMode, "targetingMode", 0);
                    towerList.Add(td);
                }
            }
        }
    }

    /// <summary>
    /// Unlike LoadFromPlayerPrefs, this does not call Erase first. If the file is absent or holds
    /// an empty string, every field keeps its current value.
    /// </summary>
    public void LoadFromFile()
    {
        if (System.IO.File.Exists(Application.persistentDataPath + "/gamedata.save"))
        {
            System.IO.FileStream file = System.IO.File.Open(Application.persistentDataPath + "/gamedata.save", System.IO.FileMode.Open);
            System.IO.BinaryReader reader = new System.IO.BinaryReader(file);

            // Reads the length-prefixed string that SaveToFile writes with BinaryWriter.Write, so
            // the two formats must stay matched.
            string json = reader.ReadString();
            if (!System.String.IsNullOrEmpty(json))
            {
                JSONObject obj = new JSONObject(json);
                obj.GetField(out coins, "coins", 100);
                obj.GetField(out gems, "gems", 300);
                obj.GetField(out damage, "damage", baseValues.baseDamage);
                obj.GetField(out currentLevel, "currentLevel", 1);
                obj.GetField(out maxLevel, "maxLevel", 1);
                obj.GetField(out kills, "kills", 0);
                obj.GetField(out tutorialDone, "tutorialDone", false);
                obj.GetField(out freeUpgradeTimestamp, "freeUpgrade", new System.DateTime().ToString("o"));
                obj.GetField(out adUpgradeTimestamp, "adUpgrade", new System.DateTime().ToString("o"));
                obj.GetField(out idleIncomeTimestamp, "idleIncome", System.DateTime.Now.ToString("o"));
                obj.GetField(out moneyAdTimestamp, "moneyUpgrade", new System.DateTime().ToString("o"));
                obj.GetField(out gemAdTimestamp, "gemAd", new System.DateTime().ToString("o"));
                JSONObject towers_json = obj.GetField("towers");
                towerList = new List<TowerData>();
                if (towers_json.list != null)
                {
                    foreach (JSONObject tower_json in towers_json.list)
                    {
                        TowerData td = new TowerData();
                        tower_json.GetField(out td.type, "type", -1);
                        tower_json.GetField(out td.level, "level", 1);
                        tower_json.GetField(out td.posX, "x", -1);
                        tower_json.GetField(out td.posY, "y", -1);
                        tower_json.GetField(out td.targetingType, "targetingType", 0);
                        tower_json.GetField(out td.targetingMode, "targetingMode", 0);
                        towerList.Add(td);
                    }
                }
            }
            file.Close();
        }
    }

    public void SaveToFile()
    {
        JSONObject json = BuildJson();
        // File.Create replaces any existing save file entirely.
        System.IO.Stream openFileStream = System.IO.File.Create(Application.persistentDataPath + "/gamedata.save");
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(openFileStream);
        // BinaryWriter writes the JSON as a length-prefixed string, which is the form
        // LoadFromFile's ReadString expects.
        writer.Write(json.ToString());
        writer.Flush();
        openFileStream.Close();
        Debug.Log(json.ToString());
    }
}
