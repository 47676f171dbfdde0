/*
 * Shows and advances the idle-income amount upgrade. GetData loads the idleIncome table and
 * idleIncomeLevel into the UI controller, and Upgrade increments the level and then calls GetData
 * to refresh it.
 */
using UnityEngine;
using System.Numerics;
  using System.Collections.Generic;

public class IdleIncomeUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected int level = -1;
    protected List<UpgradeIdleIncome> upgrades;

    public override void GetData()
    {
        upgrades = Singleton<UpgradesManager>.Instance.upgradesData.idleIncome;
        level = Singleton<UpgradesManager>.Instance.idleIncomeLevel;

        controller.Init(upgrades, level);
    }

    public override void Upgrade()
    {
        Singleton<UpgradesManager>.Instance.idleIncomeLevel++;

        GetData();
    }
}
