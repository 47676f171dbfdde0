/*
 * Connects the ruby thief upgrade to its UI. GetData reads the upgrade list and the current level
 * from the upgrades manager and passes them to the controller. Upgrade raises the stored level and
 * then refreshes through GetData.
 */
using System.Collections.Generic;
using UnityEngine;

public class RubyThiefUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected List<UpgradeTapThiefTouch> upgrades;
    /// <summary>
    /// Stays -1 until GetData copies the manager's level.
    /// </summary>
    protected int level = -1;

    public override void GetData()
    {
        upgrades = Singleton<UpgradesManager>.Instance.upgradesData.tapThiefTouchRubies;
        level = Singleton<UpgradesManager>.Instance.rubyThiefLevel;
        controller.Init(upgrades, level);
    }
    public override void Upgrade()
    {
        Singleton<UpgradesManager>.Instance.rubyThiefLevel++;
        // Re-reading the data after the increment lets the controller show the new level.
        GetData();
    }
}
