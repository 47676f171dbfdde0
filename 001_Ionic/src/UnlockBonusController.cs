/*
 * Drives the bonus card in the pregame flow, which has two modes. In unlock mode, one free button
 * press activates a random map bonus. In buy mode, rubies pay for a bonus and then for rerolls of
 * that same bonus. Init chooses the mode, sets the button handler and decides whether the icon
 * cycles through every bonus avatar or shows an existing bonus. Buy and Unlock both ask the
 * simulator's bonusManager for the bonus, show its avatar and description, and then re-initialise
 * the pregame popup. The ruby-changed listener keeps the price label's colour in step with the
 * player's balance.
 */
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UnlockBonusController : MonoBehaviour
{
    public Image bonusIcon;
    public Image unlockedIcon;
    public TextMeshProUGUI bonusDescription;
    public UIButton unlockButton;
    public TextMeshProUGUI unlockText;

    public GameObject buyObject;
    public TextMeshProUGUI buyText;

    /// <summary>
    /// Position in the settings' bonus list of the next avatar to show while the icon cycles.
    /// </summary>
    int iconIndex;

    GameplaySimulator simulator;
    bool isBuy;
    int price;

    /// <summary>
    /// Index into simulator.bonusManager.activeBonuses of the bonus that Buy rerolls. A value of -1
    /// means no bonus has been bought yet, so the next Buy activates a new one.
    /// </summary>
    int rerollIndex = -1;
    /// <summary>
    /// The optional arguments default to a free unlock with price 0 and no bonus to reroll. Init
    /// can be called again on the same object, so every piece of state is reset here.
    /// </summary>
    public void Init(GameplaySimulator sim, bool buy = false, int p = 0, int rrIndex = -1)
    {
        // The listener is removed before it is added, so calling Init repeatedly leaves exactly
        // one registration instead of stacking duplicate callbacks.
        Singleton<GlobalManager>.Instance.OnRubiesChanged.RemoveListener(OnRubiescHanged);
        Singleton<GlobalManager>.Instance.OnRubiesChanged.AddListener(OnRubiescHanged);

        rerollIndex = rrIndex;

        price = p;

        simulator = sim;
        isBuy = buy;
        bonusIcon.gameObject.SetActive(true);
        unlockedIcon.gameObject.SetActive(false);

        // When a bonus index is given, the cycling animation is rewound and paused so the icon
        // stays fixed on the current avatar of the bonus to be rerolled.
        if (rrIndex != -1)
        {
            bonusIcon.GetComponent<DOTweenAnimation>().DORewind();
            bonusIcon.GetComponent<DOTweenAnimation>().DOPause();
            bonusIcon.sprite = Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(sim.bonusManager.activeBonuses[rrIndex].bonusId).avatar;

        }
        else
        {
            // The index restarts at 0 and is already advanced to 1 after the first avatar is
            // shown, so the next ChangeSprite call shows the second bonus.
            iconIndex = 0;
            bonusIcon.sprite = Singleton<GlobalManager>.Instance.settings.bonuses.bonuses[iconIndex].avatar;
            iconIndex++;
            bonusIcon.GetComponent<DOTweenAnimation>().DORestart();
        }
        if (isBuy)
        {
            bonusDescription.text = "Get a random bonus for this map";
            unlockButton.OnClick.RemoveAllListeners();
            unlockButton.OnClick.AddListener(Buy);

            buyObject.SetActive(true);
            unlockText.text = "";
            buyText.text = price.ToString();
        }
        else
        {
            bonusDescription.text = "Get a random bonus for this map";
            unlockButton.OnClick.RemoveAllListeners();
            unlockButton.OnClick.AddListener(Unlock);

            buyObject.SetActive(false);
            unlockText.text = "Unlock";
        }
        unlockButton.gameObject.SetActive(true);
        UpdateRubies();
    }

    public void OnRubiescHanged()
    {
        UpdateRubies();
    }

    public void Buy()
    {
        // A price equal to the balance is allowed. For example, 50 rubies buys a 50-ruby bonus and
        // leaves 0.
        if (price <= Singleton<GlobalManager>.Instance.GetRubies())
        {
            // Passing a negative amount to AddRubies is how the price is deducted.
            Singleton<GlobalManager>.Instance.AddRubies(-1*price);

            LevelBonus levelBonus;

            if(rerollIndex == -1)
            {
                levelBonus = simulator.bonusManager.ActivateNewBonus();
                // The new bonus's position is stored as the last entry of activeBonuses. Later Buy
                // calls then take the ReplaceBonus branch on that same slot.
                rerollIndex = simulator.bonusManager.activeBonuses.Count-1;
                // After the first purchase, the price switches to the reroll price from settings,
                // and the label is refreshed to show it.
                price = Singleton<GlobalManager>.Instance.settings.bonusRerollPrice;

                buyText.text = price.ToString();
            }
            else
            {
                levelBonus = simulator.bonusManager.ReplaceBonus(rerollIndex);
            }


            bonusIcon.gameObject.SetActive(false);
            unlockedIcon.gameObject.SetActive(true);

            unlockedIcon.sprite = Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(levelBonus.bonusId).avatar;
            
            // DOKill(true) finishes any running tween first, so rapid rerolls do not stack punch
            // scales on the icon.
            unlockedIcon.rectTransform.DOKill(true);
            unlockedIcon.rectTransform.DOPunchScale(new Vector3(1.2f,1.2f,1.2f),1,10);
            

            bonusDescription.text = levelBonus.description;
            // The pregame popup is rebuilt so it reflects the bonus that was just added or
            // replaced.
            Singleton<GlobalManager>.Instance.gameplayUI.pregamePopup.GetComponent<PregamePopupController>().Init(simulator);
            return;
        }

        // Reached only when the price exceeds the current ruby balance.
        Singleton<GlobalManager>.Instance.OpenNotEnoughCoins();
    }

    public void UpdateRubies()
    {
        // The price label turns red whenever the price is above the balance. For example, a price
        // of 30 against 20 rubies shows red. In unlock mode the price is 0, so the label stays
        // white for any non-negative balance.
        bool tooExpensive = price > Singleton<GlobalManager>.Instance.GetRubies();

        buyText.color = tooExpensive? Color.red : Color.white;
    }

    public void Unlock()
    {
        LevelBonus levelBonus = simulator.bonusManager.ActivateNewBonus();

        
        bonusIcon.gameObject.SetActive(false);
        unlockedIcon.gameObject.SetActive(true);

        unlockedIcon.sprite = Singleton<GlobalManager>.Instance.settings.bonuses.GetTemplateById(levelBonus.bonusId).avatar;
        
        unlockedIcon.rectTransform.DOPunchScale(new Vector3(1.2f,1.2f,1.2f),1,10);

        bonusDescription.text = levelBonus.description;

        // The button is hidden after a free unlock, so each Init allows one free bonus. In buy
        // mode the button stays visible, which allows repeated rerolls.
        unlockButton.gameObject.SetActive(false);
        Singleton<GlobalManager>.Instance.gameplayUI.pregamePopup.GetComponent<PregamePopupController>().Init(simulator);
    }

    public void ChangeSprite()
    {
        // The index is wrapped before use, so the cycle loops. With 4 bonuses, an index of 4
        // becomes 0 and the first avatar shows again.
        iconIndex %= Singleton<GlobalManager>.Instance.settings.bonuses.bonuses.Count;
        bonusIcon.sprite = Singleton<GlobalManager>.Instance.settings.bonuses.bonuses[iconIndex].avatar;
        iconIndex++;
        bonusIcon.GetComponent<DOTweenAnimation>().DORestart();
    }
}
