/*
 * Shows and advances the tap-knockback upgrade. GetData loads the tapKnockback table and
 * knockbackLevel into the UI controller, and Upgrade increments that level and then calls GetData
 * so the panel refreshes.
 */
using UnityEngine;
using System.Numerics;
  using System.Collections.Generic;

public class KnockbackUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected int level = -1;
    protected List<UpgradeTapKnockback> upgrades;

    public override void GetData()
    {
        upgrades = Singleton<UpgradesManager>.Instance.upgradesData.tapKnockback;
        
        level = Singleton<UpgradesManager>.Instance.knockbackLevel;

        controller.Init(upgrades, level);
    }

    public override void Upgrade()
    {
        Singleton<UpgradesManager>.Instance.knockbackLevel++;

        GetData();
    }
}
