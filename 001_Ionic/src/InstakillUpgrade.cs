/*
 * Shows and advances the tap-instakill upgrade. GetData loads the tapInstakill table and
 * instakillLevel into the UI controller, and Upgrade increments that level and then calls GetData
 * to refresh.
 */
using UnityEngine;
using System.Numerics;
  using System.Collections.Generic;

public class InstakillUpgrade : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected int level = -1;
    protected List<UpgradeTapInstakill> upgrades;

    public override void GetData()
    {
        upgrades = Singleton<UpgradesManager>.Instance.upgradesData.tapInstakill;
        level = Singleton<UpgradesManager>.Instance.instakillLevel;

        controller.Init(upgrades, level);
    }

    public override void Upgrade()
    {
        Singleton<UpgradesManager>.Instance.instakillLevel++;

        GetData();
    }
}
