/*
 * GetData hands the tap-stun upgrade list and the stun level stored in UpgradesManager to the UI
 * controller. Upgrade raises that stored level by one, then calls GetData again so the UI shows
 * the new level.
 */
using System.Collections.Generic;

public class StunUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected int level = -1;
    protected List<UpgradeTapStun> upgrades;

    public override void GetData()
    {
        upgrades = Singleton<UpgradesManager>.Instance.upgradesData.tapStun;
        this.level = Singleton<UpgradesManager>.Instance.stunLevel;
        controller.Init<UpgradeTapStun>(upgrades, this.level);
    }

    public override void Upgrade()
    {
        Singleton<UpgradesManager>.Instance.stunLevel++;
        GetData();
    }
}
