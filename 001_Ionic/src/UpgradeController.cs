/*
 * Base panel for a tap upgrade, showing the current effect, the gain from the next tier and that
 * tier's price. Start calls Init. Init first calls the virtual GetData, which subclasses override
 * to fill upgrades and level, and then writes the labels. BuyUpgrade forwards to the virtual
 * Upgrade, which is empty here and is meant for subclasses to implement.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UpgradeController : MonoBehaviour
{
    public TextMeshProUGUI descriptionText;

    public TextMeshProUGUI current;

    public TextMeshProUGUI diff;

    public Image ruby;

    public TextMeshProUGUI cost;

    /// <summary>
    /// The ordered tiers of this upgrade. Index i holds the price and chance of tier i.
    /// </summary>
    protected List<UpgradeTapInstakill> upgrades;
    
    /// <summary>
    /// A value of -1 means no tier has been bought. Any other value is the index of the owned tier
    /// in upgrades.
    /// </summary>
    protected int level = -1;

    public string description = "Instakill a creep on tap";

    protected virtual void Start()
    {
        Init();    
    }

    protected virtual void GetData()
    {

    }

    protected virtual void Init()
    {
        // GetData must run before upgrades and level are read below.
        GetData();
        descriptionText.text = description;
        if (level < upgrades.Count)
        {
            // The price group is the object three parents above the ruby icon. It is shown while a
            // tier can still be bought.
            ruby.transform.parent.parent.parent.gameObject.SetActive(true);
            if (level == -1)
            {
                cost.text = upgrades[0].price.ToString();
                current.text = "0%";
                
                diff.gameObject.SetActive(true);
                diff.text = "+" + upgrades[0].chance.ToString() + "%";
            }
            else
            {
                 // The price shown is for the next tier, clamped to the last tier. For example,
                 // with 3 tiers, level 0 shows the price of tier 1.
                 cost.text = upgrades[Mathf.Min(level + 1, upgrades.Count - 1)].price.ToString();
                 current.text = upgrades[level].chance.ToString() + "%";

                // The diff label shows the gain to the next tier. For example, a chance of 5 at
                // the current tier and 8 at the next shows "+3%".
                if (level < upgrades.Count - 1)
                    diff.text = "+" + (upgrades[level + 1].chance - upgrades[level].chance).ToString() + "%";
                else
                {
                    diff.gameObject.SetActive(false);
                    ruby.transform.parent.parent.parent.gameObject.SetActive(false);
                    diff.text = "";
                    cost.text = "max";
                }
            }
                

        }
        else
        {
            diff.gameObject.SetActive(false);
            cost.text = "max";
           
        }
    }

    protected virtual void Upgrade()
    {

    }

    public void BuyUpgrade()
    {
        Upgrade();
    }
}
