/*
 * Renders one skill upgrade row from a list of IUpgrade tiers and the owned level, and sells the
 * next tier for rubies. Init<T> sets the labels, the frame sprite for the level and currentPrice,
 * and enables the buy button only while a further tier exists. BuyUpgrade checks currentPrice
 * against the balance. On success it plays feedback, deducts the rubies and raises onBuy, which is
 * where listeners react to the purchase. The rubies-changed subscription keeps the price colour
 * current between Init calls.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine.Analytics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UpgradeUIController : MonoBehaviour
{
    /// <summary>
    /// Used by UpgradesController, which calls skill.GetData before fixing this row's layout.
    /// </summary>
    public ISkillUpgrade skill;

    public TextMeshProUGUI descriptionText;

    public TextMeshProUGUI current;

    public TextMeshProUGUI diff;

    public Image ruby;

    public TextMeshProUGUI cost;

    public Image frame;
    public Sprite[] frames;

    public string description = "skill description";
    public string prefix = "+";
    public string tailingChar = "%";
    private Vector3 frameScale;
    public HorizontalLayoutGroup container;
    /// <summary>
    /// The price of the tier that BuyUpgrade would buy. Init sets it, and it stays 0 until then.
    /// </summary>
    protected long currentPrice = 0;

    /// <summary>
    /// When set, tier values are divided by 60 before display. For example, a chance value of 90
    /// shows as 1.5.
    /// </summary>
    public bool formatAsMinutes = false;

    public UnityEvent onBuy;
    
    public void UpdatePrice()
    {
        if (currentPrice > Singleton<GlobalManager>.Instance.GetRubies())
        {
            cost.color = Color.red;
        }
        else
        {
            cost.color = Color.white;
        }
    }

    /// <summary>
    /// The non-generic Init does nothing here. Subclasses such as the tower-damage row override it.
    /// </summary>
    public virtual void Init(int level)
    {

    }
    public virtual void Init<T>(List<T> upgrades, int level) where T:IUpgrade
    {
        // The listener is removed before it is added, so repeated Init calls keep a single
        // subscription.
        Singleton<GlobalManager>.Instance.OnRubiesChanged.RemoveListener(OnRubiesChanged);
        Singleton<GlobalManager>.Instance.OnRubiesChanged.AddListener(OnRubiesChanged);

        descriptionText.text = description;
        // The buy button starts disabled and is enabled only in branches that leave a tier to buy.
        cost.transform.parent.parent.GetComponent<UIButton>().Interactable = false;
        if (level < upgrades.Count)
        {
            ruby.transform.parent.parent.parent.gameObject.SetActive(true);
            if (level == -1)
            {
                cost.text = upgrades[0].GetPrice().ToString();
                currentPrice = upgrades[0].GetPrice();
                current.text = "0" + tailingChar;
                
                diff.gameObject.SetActive(true);
                diff.text = prefix + upgrades[0].GetChance().ToString() + tailingChar;
                
                // In minutes mode, the plain diff text written above is replaced.
                if(formatAsMinutes)
                    diff.text = prefix + (upgrades[0].GetChance() / 60.0f).ToString() + tailingChar;
                cost.transform.parent.parent.GetComponent<UIButton>().Interactable = true;
            }
            else
            {
                frame.color = Color.white;
                // The frame sprite is chosen by the owned level, so frames needs an entry for each
                // level that can reach this point.
                frame.sprite = frames[level];

                // The next tier's price is both displayed and stored in currentPrice, clamped to
                // the last tier. The max branch below then hides it.
                cost.text = upgrades[Mathf.Min(level + 1, upgrades.Count - 1)].GetPrice().ToString();
                currentPrice = upgrades[Mathf.Min(level + 1, upgrades.Count - 1)].GetPrice();

                current.text = upgrades[level].GetChance().ToString() + tailingChar;

                if (formatAsMinutes)
                    current.text = prefix + (upgrades[level].GetChance()/60.0f).ToString() + tailingChar;
                
                cost.transform.parent.parent.GetComponent<UIButton>().Interactable = true;

                if (level < upgrades.Count - 1)
                {
                    diff.text = "+" + (upgrades[level + 1].GetChance() - upgrades[level].GetChance()).ToString() + tailingChar;
                    
                    if(formatAsMinutes)
                        diff.text = prefix + (upgrades[level+1].GetChance()/60.0f - upgrades[level].GetChance()/60.0f).ToString() + tailingChar;
                }
                else
                {
                    // At the last tier the row switches to "max": the diff and price group are
                    // hidden and the button is disabled.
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
            // Covers a level at or beyond the tier count. No price is set here, so currentPrice
            // keeps whatever value it had before.
            frame.color = Color.white;
            frame.sprite = frames[level];
            diff.gameObject.SetActive(false);
            cost.text = "max";
            cost.transform.parent.parent.GetComponent<UIButton>().Interactable = false;
        }
        
        // Colours the price for the currentPrice just set.
        UpdatePrice();
    }

    

    public void BuyUpgrade()
    {
        // Uses the same comparison as UpdatePrice, so a red price and a refused purchase always
        // agree.
        if (currentPrice > Singleton<GlobalManager>.Instance.GetRubies())
        {
            Singleton<GlobalManager>.Instance.OpenNotEnoughCoins();
            return;
        }

        Upgrade();
    }

    protected void Upgrade()
    {

         AnalyticsEvent.Custom("skillBought", new Dictionary<string, object>{
                { "desc", description },
            });
        
        // Any shake still running is completed first, so a new shake starts from the resting
        // scale.
        frame.rectTransform.DOComplete();
        frame.rectTransform.DOShakeScale(0.2f, 0.1f, 0, 0, true);
        UIManager.Soundy.PlaySound("UpgradeSkill");
            
        // The negated price is cast to BigInteger for AddRubies, which deducts it.
        Singleton<GlobalManager>.Instance.AddRubies((System.Numerics.BigInteger) (-currentPrice));
        // onBuy runs only after the rubies are deducted.
        onBuy.Invoke();
    }

    public void OnRubiesChanged()
    {
        UpdatePrice();
    }

    /// <summary>
    /// Forces the horizontal layout group to recalculate at once, rather than waiting for Unity's
    /// next layout pass.
    /// </summary>
    public void FixLayout()
    {
        container.SetLayoutHorizontal();
        container.SetLayoutVertical();
    }
}
