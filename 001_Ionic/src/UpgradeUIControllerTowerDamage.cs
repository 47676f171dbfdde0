/*
 * A tower-damage row whose price and bonus are computed from the level and UpgradesData rather
 * than read from a tier list.
 */
using UnityEngine;

public class UpgradeUIControllerTowerDamage : UpgradeUIController
{
    public override void Init(int level)
    {
        descriptionText.text = description;
        // The price grows linearly with level. For example, with an increase price of 10 and a
        // base cost of 50, level -1 costs 50 and level 2 costs 80.
        currentPrice = Singleton<UpgradesManager>.Instance.upgradesData.damagePercentageIncreaseBasePrice * (level + 1) + Singleton<UpgradesManager>.Instance.upgradesData.damagePercentageBaseCost;
        cost.SetNumber(currentPrice);
        
        // With an increase of 5, level -1 shows 0% and level 1 shows 10%. Max stops levels below
        // -1 from showing a negative value.
        current.text = (Mathf.Max(level + 1, 0) * Singleton<UpgradesManager>.Instance.upgradesData.damagePercentageIncrease).ToString() + "%";
        diff.text = "+" + Singleton<UpgradesManager>.Instance.upgradesData.damagePercentageIncrease.ToString() + "%";

        UpdatePrice();
    }
}
