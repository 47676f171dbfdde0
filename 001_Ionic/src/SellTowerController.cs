/*
 * Shows how many coins a tower sells for and performs the sale. Init computes the value when the
 * panel opens. SellTower pays that stored value, removes the tower, hides both tower panels and
 * moves the camera back to the level view. Init must be called before SellTower, since SellTower
 * uses the stored tower and value.
 */
using System.Numerics;
using TMPro;
using UnityEngine;

public class SellTowerController : MonoBehaviour
{
    public TextMeshProUGUI sellValueText;
    private TowerData tower;
    private BigInteger sellValue;
    public void Init(TowerData t)
    {
        tower = t;
        if(Singleton<GlobalManager>.Instance.activeSimulator.bonusManager.HasActiveBonus(LevelBonusId.SoldTowers))
        {
            // With the SoldTowers bonus active, the tower sells for its full total value.
            sellValue = t.totalValue;
        }else
        {
            // Multiplying before dividing leaves any truncation to the last step: with whole
            // numbers, a value of 999 at 50 percent gives 49950 / 100 = 499.
            sellValue = t.totalValue * Singleton<GameConfigManager>.Instance.GetTowerSellPercentage() / 100;
        }
        sellValueText.SetNumber(sellValue);
    }

    public void SellTower()
    {
        // Pays the amount computed in Init, even if the bonus has changed since.
        Singleton<GlobalManager>.Instance.activeSimulator.AddCoins(sellValue);
        Singleton<GlobalManager>.Instance.activeSimulator.RemoveTower(tower.slot);
        Singleton<GlobalManager>.Instance.activeSimulator.UpdateVisuals();
        Singleton<GlobalManager>.Instance.gameplayUI.towerUpgrade.Hide();
        Singleton<GlobalManager>.Instance.gameplayUI.sellTower.Hide();
        Singleton<GlobalManager>.Instance.cameraZoom.ZoomIn(Singleton<GlobalManager>.Instance.activeSimulator.levelData.cameraPosition, Singleton<GlobalManager>.Instance.activeSimulator.levelData.cameraSize);
    }


}
