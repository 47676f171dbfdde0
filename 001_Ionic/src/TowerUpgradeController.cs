/*
 * Runs the upgrade panel for one placed tower. SetTowerData computes the displayed damage, the
 * upgrade price and the per-upgrade gains, and stores the price that UpgradeTower later charges.
 * Damage goes up through the permanent damage upgrade, level bonuses and a booster, in integer
 * percent steps. Price goes down through the discount upgrade, a level bonus and a booster. The
 * multi-buy choice is kept in PlayerPrefs and sets how many levels one purchase buys. Each change
 * calls SetTowerData again, so the shown numbers and priceToUpgrade stay in step.
 */
using System;
using System.Numerics;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TowerUpgradeController : MonoBehaviour
{
	public void SetTowerData(TowerData t)
	{
		tower = t;
		BigInteger currentDamage;
		if (Singleton<UpgradesManager>.Instance.towerDamageLevel > -1)
		{
			// Each bought level adds damagePercentageIncrease percent. With an increase of 10 at
			// level 2, damagePercent is 100 + 10 * 3 = 130, so a damage of 200 shows as 260.
			// BigInteger division truncates.
			long damagePercent = 100L + Singleton<UpgradesManager>.Instance.upgradesData.damagePercentageIncrease * Mathf.Max(0, Singleton<UpgradesManager>.Instance.towerDamageLevel + 1);
			currentDamage = t.damage * damagePercent / 100;
		}
		else
		{
			currentDamage = t.damage;
		}
		// The bonus needs canTargetByMovement to equal Ground exactly, so a tower that targets
		// both classes gets neither this nor the aerial bonus on its current damage.
		if (Singleton<GlobalManager>.Instance.activeSimulator.bonusManager.HasActiveBonus(LevelBonusId.GroundTurret) && t.properties.canTargetByMovement == EnemyMovementClass.Ground)
		{
			currentDamage *= (BigInteger)Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.GroundTurret).value + 100;
			currentDamage /= 100;
		}
		if (Singleton<GlobalManager>.Instance.activeSimulator.bonusManager.HasActiveBonus(LevelBonusId.AerialTowers) && t.properties.canTargetByMovement == EnemyMovementClass.Air)
		{
			currentDamage *= (BigInteger)Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.AerialTowers).value + 100;
			currentDamage /= 100;
		}
		if (Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.MoreTowerDamage))
		{
			// The booster adds a percentage of the already raised value, so it compounds on top of
			// the upgrade and the bonuses.
			currentDamage += currentDamage * Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.MoreTowerDamage) / 100;
		}
		towerNameText.text = t.properties.towerName;
		levelText.text = "Level " + t.level.ToString();
		currentDamageText.SetNumber(currentDamage);
		currentRangeText.text = ((int)(t.range * rangeBeautificationMultiplier)).ToString();
		// An unset key yields 0, which is x1.
		multiBuy = (MultiBuy)PlayerPrefs.GetInt("multiBuy");
		multiBuyText.text = multiBuy.ToString();
		SetTargetingText();
		UpdateSelectedTargeting();
		int upgradeMultiplier = 1;
		switch (multiBuy)
		{
		case MultiBuy.x1:
			upgradeMultiplier = 1;
			break;
		case MultiBuy.x10:
			upgradeMultiplier = 10;
			break;
		case MultiBuy.x50:
			upgradeMultiplier = 50;
			break;
		}
		// The raw cost for upgradeMultiplier levels comes from ProgressionHelper. Each active
		// discount is then applied in turn, and each one rounds down.
		priceToUpgrade = ProgressionHelper.GetUpgradeCost(tower.upgradePrice, tower.properties.upgradeMultiplier, upgradeMultiplier);
		if (Singleton<UpgradesManager>.Instance.towerDiscountLevel > -1)
		{
			// The discount is read from the tier at the current discount level. A discount of 20
			// on a price of 1000 gives 800.
			priceToUpgrade = priceToUpgrade * (BigInteger)(100L - Singleton<UpgradesManager>.Instance.upgradesData.towerCost[Singleton<UpgradesManager>.Instance.towerDiscountLevel].discount) / 100;
		}
		if (Singleton<GlobalManager>.Instance.activeSimulator.bonusManager.HasActiveBonus(LevelBonusId.TowerUpgrades))
		{
			priceToUpgrade = priceToUpgrade * (BigInteger)(100 - Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.TowerUpgrades).value) / 100;
		}
		if (Singleton<BoosterManager>.Instance.IsBoosterActive(BoosterId.DiscountPriceUpgrades))
		{
			priceToUpgrade -= priceToUpgrade * Singleton<GlobalManager>.Instance.settings.boosterData.GetValueForId(BoosterId.DiscountPriceUpgrades) / 100;
		}
		upgradeCostText.SetNumber(priceToUpgrade);
		// The gain is the damage after upgradeMultiplier more levels minus the current damage,
		// scaled by the same upgrade percentage. Unlike the current damage, the bonuses here test
		// the player's selected targeting flags, and no booster is added.
		BigInteger damageGain = ProgressionHelper.GetNextDamage(tower.damage, tower.properties.damageUpgradeMultiplier, tower.properties.baseDamage, upgradeMultiplier) - tower.damage;
		if (Singleton<UpgradesManager>.Instance.towerDamageLevel > -1)
		{
			long damagePercent = 100L + Singleton<UpgradesManager>.Instance.upgradesData.damagePercentageIncrease * Mathf.Max(0, Singleton<UpgradesManager>.Instance.towerDamageLevel + 1);
			damageGain = damageGain * damagePercent / 100;
		}
		if (Singleton<GlobalManager>.Instance.activeSimulator.bonusManager.HasActiveBonus(LevelBonusId.GroundTurret) && t.selectedTargeting.HasFlag(EnemyMovementClass.Ground))
		{
			damageGain *= (BigInteger)Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.GroundTurret).value + 100;
			damageGain /= 100;
		}
		if (Singleton<GlobalManager>.Instance.activeSimulator.bonusManager.HasActiveBonus(LevelBonusId.AerialTowers) && t.selectedTargeting.HasFlag(EnemyMovementClass.Air))
		{
			damageGain *= (BigInteger)Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(LevelBonusId.AerialTowers).value + 100;
			damageGain /= 100;
		}
		diffDamageText.text = "+" + damageGain.GetText();
		// At the settings' maximum range no range gain is shown. Otherwise the gain is
		// rangeUpgrade times the level count, scaled by 1000, so 0.05 at x10 shows +500.
		if (tower.range == Singleton<GlobalManager>.Instance.settings.maxTowerRange)
		{
			diffRangeText.text = string.Empty;
		}
		else
		{
			diffRangeText.text = "+" + (int)(rangeBeautificationMultiplier * upgradeMultiplier * t.properties.rangeUpgrade);
		}
		CheckCoins();
	}

	private void SetTargetingText()
	{
		// The mode background shows as locked only when the tower is limited to exactly one
		// allowed mode.
		if (tower.properties.allowedTargetingMode.Count == 1 && tower.properties.limitedTargetingMode)
		{
			targetingModeBackground.sprite = selectedTargetingBackgroundLocked;
		}
		else
		{
			targetingModeBackground.sprite = selectedTargetingBackgroundUnlocked;
		}
		switch (tower.targetingMode)
		{
		case TargetingMode.LowestHp:
			targetingModeText.text = "Lowest HP";
			return;
		case TargetingMode.HighestHp:
			targetingModeText.text = "Highest HP";
			return;
		case TargetingMode.LastCreep:
			targetingModeText.text = "Last Creep";
			return;
		case TargetingMode.FirstCreep:
			targetingModeText.text = "First Creep";
			return;
		case TargetingMode.Random:
			targetingModeText.text = "Random";
			return;
		default:
			return;
		}
	}

	public void CheckCoins()
	{
		// The price turns red only when it is above the coin balance; an equal balance is enough.
		if (priceToUpgrade > Singleton<GlobalManager>.Instance.activeSimulator.GetCoins())
		{
			upgradeCostText.color = Color.red;
			return;
		}
		upgradeCostText.color = Color.white;
	}

	public void SetMultiBuy()
	{
		// Cycles x1, x10, x50 and back to x1, saves the choice, and rebuilds the panel so the
		// price matches the new count.
		multiBuy = (MultiBuy)(((int)(multiBuy + 1)) % 3);
		PlayerPrefs.SetInt("multiBuy", (int)multiBuy);
		SetTowerData(tower);
	}

	public void SellTower()
	{
		Singleton<GlobalManager>.Instance.gameplayUI.sellTower.Show(false);
		Singleton<GlobalManager>.Instance.gameplayUI.sellTower.GetComponent<SellTowerController>().Init(tower);
	}

	public void UpgradeTower()
	{
		// The price stored by the last SetTowerData is the one charged, so the panel must already
		// be filled for this tower. The tower is upgraded before the coins are taken, and its
		// totalValue grows by the price paid.
		if (priceToUpgrade <= Singleton<GlobalManager>.Instance.activeSimulator.GetCoins())
		{
			int upgradeMultiplier = (multiBuy == MultiBuy.x1) ? 1 : ((multiBuy == MultiBuy.x10) ? 10 : 50);
			Singleton<GlobalManager>.Instance.activeSimulator.UpgradeTower(tower, upgradeMultiplier);
			Singleton<GlobalManager>.Instance.activeSimulator.AddCoins(-priceToUpgrade);
			tower.towerVisuals.GetComponent<TowerController>().SetDrawRange(true, tower.range);
			tower.totalValue += priceToUpgrade;
			SetTowerData(tower);
			return;
		}
		Singleton<GlobalManager>.Instance.OpenNotEnoughCoins();
	}

	public void ChangeTowerTargetingMode()
	{
		// A limited tower cycles through its allowed list, and a tower with a single allowed mode
		// cannot change. An unlimited tower steps through five modes by enum value and wraps to
		// zero.
		if (tower.properties.limitedTargetingMode)
		{
			if (tower.properties.allowedTargetingMode.Count > 1)
			{
				int modeIndex = 0;
				// If the current mode is not in the allowed list, modeIndex ends at Count and the next
				// pick is index 1.
				while (modeIndex < tower.properties.allowedTargetingMode.Count && tower.targetingMode != tower.properties.allowedTargetingMode[modeIndex])
				{
					modeIndex++;
				}
				tower.targetingMode = tower.properties.allowedTargetingMode[(modeIndex + 1) % tower.properties.allowedTargetingMode.Count];
			}
			else
			{
				return;
			}
		}
		else
		{
			tower.targetingMode = (TargetingMode)(((int)(tower.targetingMode + 1)) % 5);
		}
		SetTargetingText();
	}

	public void ChangeTowerSelectedTargeting()
    {
		// Only a tower that can hit both classes cycles, in the order Ground, Air, both, then back
		// to Ground. Any other current value goes to Ground.
		if (canTargetAll)
        {
			if(tower.selectedTargeting == EnemyMovementClass.Ground)
            {
				tower.selectedTargeting = EnemyMovementClass.Air;
				selectedTargetingImage.sprite = airSprite;
			}
			else if (tower.selectedTargeting == EnemyMovementClass.Air)
			{
				tower.selectedTargeting = EnemyMovementClass.Ground | EnemyMovementClass.Air;
				selectedTargetingImage.sprite = allSprite;
			}
            else
            {
				tower.selectedTargeting = EnemyMovementClass.Ground;
				selectedTargetingImage.sprite = groundSprite;
			}
		}
	}

	private void UpdateSelectedTargeting()
    {
		// Sets the selection icon from the tower's capabilities and records in canTargetAll
		// whether ChangeTowerSelectedTargeting may cycle. A tower with neither flag leaves the
		// icons and canTargetAll as they were.
		if ((tower.properties.canTargetByMovement & EnemyMovementClass.Ground) == EnemyMovementClass.Ground && (tower.properties.canTargetByMovement & EnemyMovementClass.Air) == EnemyMovementClass.Air)
        {
			selectedTargetingBackground.sprite = selectedTargetingBackgroundUnlocked;
			if (tower.selectedTargeting == EnemyMovementClass.Air)
			{
				selectedTargetingImage.sprite = airSprite;
			}
			else if(tower.selectedTargeting == EnemyMovementClass.Ground)
            {
				selectedTargetingImage.sprite = groundSprite;
			}
            else
            {
				selectedTargetingImage.sprite = allSprite;
			}

			canTargetAll = true;
		}
		else if((tower.properties.canTargetByMovement & EnemyMovementClass.Ground) == EnemyMovementClass.Ground)
        {
			selectedTargetingBackground.sprite = selectedTargetingBackgroundLocked;
			selectedTargetingImage.sprite = groundSprite;
			canTargetAll = false;
		}
		else if ((tower.properties.canTargetByMovement & EnemyMovementClass.Air) == EnemyMovementClass.Air)
		{
			selectedTargetingBackground.sprite = selectedTargetingBackgroundLocked;
			selectedTargetingImage.sprite = airSprite;
			canTargetAll = false;
		}
	}


	public TextMeshProUGUI towerNameText;

	public TextMeshProUGUI levelText;

	public TextMeshProUGUI upgradeCostText;

	public TextMeshProUGUI multiBuyText;

	public TextMeshProUGUI currentDamageText;

	public TextMeshProUGUI diffDamageText;

	public TextMeshProUGUI currentRangeText;

	public TextMeshProUGUI diffRangeText;

	public TextMeshProUGUI targetingModeText;

	public Image selectedTargetingBackground;

	public Image selectedTargetingImage;

	public Image targetingModeBackground;


	public Sprite selectedTargetingBackgroundLocked;

	public Sprite selectedTargetingBackgroundUnlocked;

	public Sprite airSprite;

	public Sprite groundSprite;

	public Sprite allSprite;


	private bool canTargetAll = false;

	private const long rangeBeautificationMultiplier = 1000L;

	private TowerData tower;

	private MultiBuy multiBuy = MultiBuy.x1;

	/// <summary>
	/// The price that is both shown and charged, recomputed by every SetTowerData.
	/// </summary>
	private BigInteger priceToUpgrade;

	private enum MultiBuy
	{
		x1,
		x10,
		x50
	}
}
