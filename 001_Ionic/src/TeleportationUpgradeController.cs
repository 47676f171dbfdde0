/*
 * GetData hands the tap-teleportation upgrade list and the teleportation level stored in
 * UpgradesManager to the UI controller. Upgrade raises that stored level by one, then calls
 * GetData again so the UI shows the new level.
 */
using System.Collections.Generic;

public class TeleportationUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected int level = -1;
    protected List<UpgradeTapTeleportation> upgrades;

    public override void GetData()
    {
        upgrades = Singleton<UpgradesManager>.Instance.upgradesData.tapTeleportation;
        this.level = Singleton<UpgradesManager>.Instance.teleportationLevel;
        controller.Init<UpgradeTapTeleportation>(upgrades, this.level);
    }

    public override void Upgrade()
    {
        Singleton<UpgradesManager>.Instance.teleportationLevel++;
        GetData();
    }
}
