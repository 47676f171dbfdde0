/*
 * Four ISkillUpgrade panels each mirror one tower upgrade track: critical chance, critical
 * multiplier, damage and discount. Each track's level counter lives on UpgradesManager. GetData
 * reads the current level, and for three tracks the tier list from upgradesData, and passes them
 * to the UI controller. Upgrade increments the shared level and calls GetData again so the panel
 * shows the new tier. A level of -1 is what TowerUpgradeController treats as not bought.
 */
using System.Collections.Generic;

public class TowerCriticalChanceUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected List<UpgradeTowerCriticalChance> upgrades;
    protected int level = -1;

    public override void GetData()
    {
        upgrades = UpgradesManager.Instance.upgradesData.towerCriticalChance;
        level = UpgradesManager.Instance.towerCriticalChanceLevel;

        controller.Init(upgrades, level);
    }

    public override void Upgrade()
    {
        UpgradesManager.Instance.towerCriticalChanceLevel++;
        GetData();
    }
}

public class TowerCriticalMultiplierUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected List<UpgradeTowerCriticalMultiplier> upgrades;
    protected int level = -1;

    public override void GetData()
    {
        // The multiplier panel stays hidden until critical chance is at least level 0, so that
        // track must be bought first.
        controller.gameObject.SetActive(UpgradesManager.Instance.towerCriticalChanceLevel > -1);
        upgrades = UpgradesManager.Instance.upgradesData.towerCriticalMultiplier;
        level = UpgradesManager.Instance.towerCriticalMultiplierLevel;
        
        controller.Init(upgrades, level);
    }

    public override void Upgrade()
    {
        UpgradesManager.Instance.towerCriticalMultiplierLevel++;
        GetData();
    }
}

public class TowerDamageUpgradeController : ISkillUpgrade
{
    
    public UpgradeUIController controller;
    protected int level = -1;

    public override void GetData()
    {
        level = UpgradesManager.Instance.towerDamageLevel;

        // The damage track passes only its level, with no tier list.
        controller.Init(level);
    }

    public override void Upgrade()
    {
        UpgradesManager.Instance.towerDamageLevel++;
        GetData();
    }
}

public class TowerDiscountUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected List<UpgradeTowerCost> upgrades;
    protected int level = -1;

    public override void GetData()
    {
        upgrades = UpgradesManager.Instance.upgradesData.towerCost;
        level = UpgradesManager.Instance.towerDiscountLevel;
        
        controller.Init(upgrades, level);
    }

    public override void Upgrade()
    {
        UpgradesManager.Instance.towerDiscountLevel++;
        GetData();
    }
}
