/*
 * Player save state with JSON conversion. GetJson writes short keys that LoadFromJson reads back,
 * so a key renamed on one side must be changed on the other. Rubies are stored as a string so the
 * BigInteger value keeps every digit.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

public class GameSaveData
{

	public BigInteger rubies;
	public long crowns;
	public DateTime lastPlayTimestamp;
	public int tutorialStep;
	public bool tutorialCrowns;
	public List<LevelSaveData> levels;

	public LevelSaveData GetLevelSaveData (string levelId)
	{
		for (int i = 0; i < levels.Count; i++)
		{
			if (levels [i].id == levelId)
			{
				return levels [i];
			}
		}
		// A level with no save yet gets a fresh record at wave 1 with default coins. The record is
		// not added to levels, so it is saved only if the caller adds it.
		return new LevelSaveData () {
			id = levelId,
			waveNumber = 1,
			towerData = new List<TowerSaveData>(),
			coins = Singleton<GlobalManager>.Instance.settings.defaultCoins,
			questData = new List<QuestSaveData>(),
			bonusData = new List<BonusSaveData>()
		};
	}

	public JSONObject GetJson ()
	{
		JSONObject data = new JSONObject ();
		data.AddField ("r", rubies.ToString ());
		data.AddField ("c", crowns);
		// Saved in the round-trip (ISO 8601) format, which DateTime.Parse reads back in any culture.
		data.AddField ("lastPlayTimestamp", lastPlayTimestamp.ToString("o"));
		data.AddField ("tS", tutorialStep);
		data.AddField ("tC", tutorialCrowns);
		JSONObject lvlArr = new JSONObject ();
		for (int i = 0; i < levels.Count; i++) {
			lvlArr.Add (levels [i].GetJson ());
		}
		data.AddField ("lvls", lvlArr);

		return data;
	}

	public void LoadFromJson (string jsonString)
	{
		JSONObject data = new JSONObject (jsonString);
		string savedRubies;
		data.GetField (out savedRubies, "r", Singleton<GlobalManager>.Instance.settings.defaultRubies.ToString ());
		// A string that does not parse leaves rubies at zero.
		BigInteger.TryParse (savedRubies, out rubies);
		data.GetField (out crowns, "c", 0);
		data.GetField (out tutorialStep, "tS", 0);
		data.GetField (out tutorialCrowns, "tC", false);
		String timeString;
		data.GetField (out timeString, "lastPlayTimestamp", null);
		if(timeString != null)
			lastPlayTimestamp = DateTime.Parse(timeString);
		else
			lastPlayTimestamp = DateTime.Now;
		JSONObject lvlObject = data.GetField ("lvls");
		// Existing levels are replaced, and a missing lvls field leaves the list empty.
		levels = new List<LevelSaveData> ();
		if (lvlObject != null && lvlObject.list != null) {
			foreach (var record in lvlObject.list) {
				LevelSaveData lvl = new LevelSaveData ();
				lvl.LoadFromJson (record);
				levels.Add (lvl);
			}
		}
	}
}
