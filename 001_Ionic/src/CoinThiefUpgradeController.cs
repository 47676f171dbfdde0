/*
 * Feeds the coin thief upgrade list and current level from UpgradesManager into a UI controller.
 * Upgrade raises that shared level by one, then GetData rereads both and reinitializes the UI.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CoinThiefUpgradeController : ISkillUpgrade
{
    public UpgradeUIController controller;
    protected List<UpgradeTapThiefTouch> upgrades;
    protected int level = -1;
    public override void GetData()
    {
        upgrades = Singleton<UpgradesManager>.Instance.upgradesData.tapThiefTouchCoins;
        level = Singleton<UpgradesManager>.Instance.coinThiefLevel;


        controller.Init(upgrades, level);
    }

    public override void Upgrade()
    {
        Singleton<UpgradesManager>.Instance.coinThiefLevel++;
        GetData();
    }
}
