/*
 * Displays and upgrades one skill, where the level indexes into values and upgradeCosts. An
 * upgrade spends rubies, raises the level and writes the skill back to PlayerData. Load replaces
 * the serialized skillData with what PlayerData returns for skillName, so saved progress overrides
 * the inspector defaults.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class Skill
{
	public int level;
	public List<float> values;
	public List<int> upgradeCosts;
}

public class SkillController : MonoBehaviour
{
	public string skillName;
	public Skill skillData;

	public TextMeshProUGUI currentValue;
	public TextMeshProUGUI upgradeValue;
	public TextMeshProUGUI upgradeCost;
	public GameObject icon;

	public string textSuffix;

	private GameManager gameManager;
	private SoundManager soundManager;

	/// <summary>
	/// Set by Load, which stops Init from reloading a skill that was already reloaded after a cloud
	/// restore.
	/// </summary>
	private bool loaded;

	private void Start()
	{
		Init();
	}

	private void Init()
	{
		if(gameManager == null)
		{
			gameManager = FindObjectOfType<GameManager>();
		}

		if(soundManager == null)
		{
			soundManager = FindObjectOfType<SoundManager>();
		}

		if (!loaded)
		{
			Load();
		}

		UpdateTexts();
	}

	public void Load()
	{
		skillData = PlayerData.Instance.AddSkill(skillName, skillData);
		loaded = true;
	}

	private void UpdateTexts()
	{
		// The index is clamped to the last value, so a level beyond the list still shows the top
		// value.
		currentValue.text = skillData.values[Mathf.Min(skillData.level, skillData.values.Count - 1)] + textSuffix;

		// The last index of values is the maximum level: with 5 values, level 4 shows MAX.
		if(skillData.level == (skillData.values.Count - 1))
		{
			upgradeCost.text = "MAX";
			upgradeValue.text = string.Empty;
			icon.SetActive(false);
		}
		else
		{
			// The cost to reach the next level is stored at the current level's index.
			long cost = skillData.upgradeCosts[Mathf.Min(skillData.level, skillData.values.Count - 1)];
			upgradeCost.text = Utils.GetFormattedCost(cost);
			upgradeValue.text = "+" + (skillData.values[skillData.level + 1] - skillData.values[skillData.level]) + textSuffix;
		}
	}

	public void Upgrade()
	{
		if(skillData.level == (skillData.values.Count - 1))
		{
			return;
		}

		// Not enough rubies leaves the level unchanged and only sends the not-enough-gems event.
		long cost = skillData.upgradeCosts[skillData.level];
		if (cost <= PlayerData.Instance.Rubies)
		{
			PlayerData.Instance.Rubies -= cost;
			skillData.level++;
			PlayerData.Instance.SetSkill(skillName, skillData);
			UpdateTexts();
			soundManager.PlaySkillUpgrade();
		}
		else
		{
			DoozyUI.UIManager.SendGameEvent("ShowNotEnoughGems");
		}
	}
}
