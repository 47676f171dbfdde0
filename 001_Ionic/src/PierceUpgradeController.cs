using System.Collections.Generic;

// The skill behind the pierce row (UpgradeUIControllerPierce), the same as the other tap skills.
public class PierceUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected int level = -1;
    protected List<UpgradeTapPierce> upgrades;

    public override void GetData()
    {
        upgrades = Singleton<UpgradesManager>.Instance.upgradesData.tapPierce;
        level = Singleton<UpgradesManager>.Instance.pierceLevel;

        controller.Init(upgrades, level);
    }

    public override void Upgrade()
    {
        Singleton<UpgradesManager>.Instance.pierceLevel++;

        GetData();
    }
}
