/*
 * A variant of the skill upgrade row for the pierce upgrade. Init follows the same tier, price and
 * button rules as the base row, but shows plain numbers. It ignores tailingChar and
 * formatAsMinutes, and the diff always uses a literal "+". Purchase, the price colour and the
 * rubies subscription are inherited unchanged.
 */
using System.Collections.Generic;
using DoozyUI;
using UnityEngine;

public class UpgradeUIControllerPierce : UpgradeUIController
{
    /// <summary>
    /// The base Init is replaced rather than extended, so any change to the base display rules must
    /// be copied here by hand.
    /// </summary>
    public override void Init<T>(List<T> upgrades,int level)
    {
        Singleton<GlobalManager>.Instance.OnRubiesChanged.RemoveListener(OnRubiesChanged);
        Singleton<GlobalManager>.Instance.OnRubiesChanged.AddListener(OnRubiesChanged);

        descriptionText.text = description;
        cost.transform.parent.parent.GetComponent<UIButton>().Interactable = false;
        if (level < upgrades.Count)
        {
            ruby.transform.parent.parent.parent.gameObject.SetActive(true);
            if (level == -1)
            {
                cost.text = upgrades[0].GetPrice().ToString();
                currentPrice = upgrades[0].GetPrice();
                // With no tier owned, the current value shows a bare "0" with no unit suffix.
                current.text = "0";
                
                diff.gameObject.SetActive(true);
                // For the first tier, the gain equals that tier's value, written with no suffix.
                // For example, a value of 2 shows as "+2".
                diff.text = "+" + upgrades[0].GetChance().ToString();
                cost.transform.parent.parent.GetComponent<UIButton>().Interactable = true;
            }
            else
            {
                frame.color = Color.white;
                frame.sprite = frames[level];

                // As in the base row, the stored and displayed price is that of the next tier,
                // clamped to the last one.
                cost.text = upgrades[Mathf.Min(level+1, upgrades.Count-1)].GetPrice().ToString();
                currentPrice = upgrades[Mathf.Min(level+1, upgrades.Count-1)].GetPrice();

                current.text = upgrades[level].GetChance().ToString();
                cost.transform.parent.parent.GetComponent<UIButton>().Interactable = true;

                if (level < upgrades.Count - 1)
                    diff.text = "+" + (upgrades[level + 1].GetChance() - upgrades[level].GetChance()).ToString();
                else
                {
                    // At the last tier the row shows "max" and the buy button is disabled.
                    frame.sprite = frames[level];

                    
                    diff.gameObject.SetActive(false);
                    ruby.transform.parent.parent.parent.gameObject.SetActive(false);
                    diff.text = "";
                    cost.text = "max";
                    cost.transform.parent.parent.GetComponent<UIButton>().Interactable = false;
                }
            }
                

        }
        else
        {
            // Used when level is at or past the tier count. The frame is set, and currentPrice is
            // left unchanged.
            frame.color = Color.white;
            frame.sprite = frames[level];
            diff.gameObject.SetActive(false);
            cost.text = "max";
            cost.transform.parent.parent.GetComponent<UIButton>().Interactable = false;
           
        }
        UpdatePrice();
    }
}
