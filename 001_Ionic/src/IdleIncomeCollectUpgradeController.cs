/*
 * Shows and advances the idle-income collect-time upgrade. GetData loads the idleCollectTime table
 * and level into the UI controller, and Upgrade raises the level and then reloads.
 */
using UnityEngine;
using System.Numerics;
  using System.Collections.Generic;

public class IdleIncomeCollectUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected int level = -1;
    protected List<UpgradeIdleCollectTime> upgrades;

    public override void GetData()
    {
        upgrades = Singleton<UpgradesManager>.Instance.upgradesData.idleCollectTime;
        level = Singleton<UpgradesManager>.Instance.idleIncomeCollectLevel;

        controller.Init(upgrades, level);
    }

    public override void Upgrade()
    {
        Singleton<UpgradesManager>.Instance.idleIncomeCollectLevel++;

        GetData();
    }
}
