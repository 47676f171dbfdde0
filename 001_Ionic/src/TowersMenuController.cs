/*
 * Runs the build menu for one tower slot. AddTower fills a scroll list with one button per tower.
 * TowerSelected records the choice and its price, previews the prefab with its range on the slot,
 * and colours the price. PlaceTower charges that price and has the simulator build the tower.
 * ClearContent tears down the list and the preview, and restores the free-slot marker when the
 * slot has no tower. The selected id and price are shared fields, so TowerSelected must run before
 * PlaceTower or ShowTowerProperties. Tutorial steps advance only when the TankTurret is selected
 * and then bought.
 */
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TowersMenuController : MonoBehaviour
{
    public GameObject ScrollViewContent;
    public GameObject TowerPrefab;
    public GameObject TowerProperties;
    public GameObject BuyButton;
    public GameObject InfoButton;

    public TextMeshProUGUI towerName;
    public TextMeshProUGUI towerPrice;

    public TowerSlot slot;

    private TowerId _id;
    private BigInteger price;
    public TowerCollection towerCollection;

    public GameObject visuals;
    
    public void AddTower(TowerId id)
    {
        GameObject tower = Instantiate(TowerPrefab);
        tower.transform.SetParent(ScrollViewContent.transform);
        tower.GetComponent<TowerButtonController>().Init(id);
    }

    public void ClearContent()
    {
        foreach (Transform child in ScrollViewContent.transform)
        {
            Destroy(child.gameObject);
        }
        
        towerName.text = "Select a tower";
        BuyButton.SetActive(false);
        InfoButton.SetActive(false);

        if (visuals != null)
        {
            Destroy(visuals);
        }

        if (slot != null)
        {
            // The free marker reappears only if no TowerController sits under the slot, so an
            // occupied slot stays without it.
            if (slot.GetComponentInChildren<TowerController>() == null)
            {
                slot.GetFreeGraphics().SetActive(true);
            }
        }
    }

    public void TowerSelected(TowerId id)
    {
        _id = id;
        BuyButton.SetActive(true);
        InfoButton.SetActive(true);
        price = GlobalManager.Instance.activeSimulator.pricingData.GetPriceOfTower(_id);
        
        towerPrice.SetNumber(GlobalManager.Instance.activeSimulator.pricingData.GetPriceOfTower(id));
        towerName.text =
            towerCollection.GetPrefab(id).GetComponent<TowerController>().properties.towerName;

        // Only one preview exists at a time; the previous one is destroyed before the new prefab
        // is placed at the slot.
        if (visuals != null)
        {
            Destroy(visuals);
        }

        visuals = Instantiate(towerCollection.GetPrefab(id));
        visuals.transform.position = slot.transform.position;
        slot.GetFreeGraphics().SetActive(false);

        TowerController tc = visuals.GetComponent<TowerController>();
        tc.SetDrawRange(true, towerCollection.GetPrefab(id).GetComponent<TowerController>().properties.range);

        CheckCoins();

        if (GlobalManager.Instance.GetTutorialStep() == TutorialStep.SelectTower &&
            id == TowerId.TankTurret)
        {
            GlobalManager.Instance.TriggerTutorialStep(TutorialStep.BuyTower);
        }
    }

    public void PlaceTower()
    {
        // The tower is added and the menu hidden before the coins are deducted. During the
        // tutorial a shortfall is ignored silently instead of opening the not-enough-coins dialog.
        if (GlobalManager.Instance.activeSimulator.GetCoins() >= price)
        {
            if (GlobalManager.Instance.GetTutorialStep() == TutorialStep.BuyTower &&
                _id == TowerId.TankTurret)
            {
                GlobalManager.Instance.TriggerTutorialStep(TutorialStep.FinishWave);
            }

            GlobalManager.Instance.activeSimulator.AddTower(slot, _id);
            GlobalManager.Instance.gameplayUI.towersMenu.Hide(false);
            
            GlobalManager.Instance.activeSimulator.AddCoins(-1 * price);
            CheckCoins();
        }
        else
        {
            if (GlobalManager.Instance.IsTutorial())
            {
                return;
            }
            GlobalManager.Instance.OpenNotEnoughCoins();
        }
    }

    public void CheckCoins()
    {
        if (GlobalManager.Instance.activeSimulator != null)
        {
            // Skipped when there is no active simulator; the price turns red only when the coins
            // are below it.
            bool notEnough = GlobalManager.Instance.activeSimulator.GetCoins() >= price ? false : true;
            towerPrice.color = notEnough ? Color.red : Color.white;
        }
    }

    public void ShowTowerProperties()
    {
        GlobalManager.Instance.gameplayUI.towerProperties.Show(false);

        GlobalManager.Instance.gameplayUI.towerProperties.GetComponent<TowerPropertiesController>()
            .Init(towerCollection.GetPrefab(_id).GetComponent<TowerController>());
    }
}
