/*
 * Drives the button that slides the battle HUD out and back. The button swaps sprites and plays
 * the matching animator state. Hiding schedules ShowMoneyAd 0.3 seconds later. It shows a
 * gold-for-ad offer only when a rewarded video is ready and the money-ad cooldown has passed.
 * Showing the HUD again always hides that offer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class HideBattleHudController : MonoBehaviour
{
    public Sprite hideSprite;
    public Sprite showSprite;
    public Image buttonImage;
    public Animator animator;
    public AnimationClip hideAnim;
    public AnimationClip showAnim;

    public GameObject moneyAd;
    private bool hideVisible;
    private GameManager gameManager;
    // Start is called before the first frame update
    public void Start()
    {
        // Starts as visible, so the first toggle hides the HUD.
        hideVisible = true;
        gameManager = FindObjectOfType<GameManager>();
    }

    public void Hide()
    {
        buttonImage.sprite = showSprite;
        animator.Play(hideAnim.name);
        // Invoke finds the method by its name string, so renaming ShowMoneyAd breaks this call
        // without a compile error.
        Invoke("ShowMoneyAd", 0.3f);
    }

    private void ShowMoneyAd()
    {
        if (gameManager == null)
        {
            gameManager = FindObjectOfType<GameManager>();
        }
        // If no ad is ready, the offer's active state is left as it was.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            long secondsUntilAdReward = gameManager.baseValues.secondsForMoneyUpgrade;
            // With secondsForMoneyUpgrade at 300 and the last ad 200 seconds ago, 200 > 300 is
            // false and the offer is hidden. A year-one timestamp always passes.
            if ((System.DateTime.Now - gameManager.gamedata.MoneAdTimestamp).TotalSeconds > secondsUntilAdReward)
            {
                moneyAd.SetActive(true);
                // The reward is the enemy reward at the player's highest level, multiplied by
                // moneyRewardMultiplier.
                long reward = (long)FindObjectOfType<ProgressionManager>().GetEnemyReward(gameManager.baseValues.baseEnemyReward, gameManager.gamedata.MaxLevel);
                reward *= gameManager.baseValues.moneyRewardMultiplier;
                moneyAd.GetComponentInChildren<TextMeshProUGUI>().text = "Watch an Ad for " + reward.ToString() + " gold";
            }
            else
            {
                moneyAd.SetActive(false);
            }
        }
    }

    private void HideMoneyAd()
    {
        moneyAd.SetActive(false);
    }

    public void Show()
    {
        buttonImage.sprite = hideSprite;
        animator.Play(showAnim.name);
        HideMoneyAd();
    }

    /// <summary>
    /// ShowHide and ShowShow set only the sprite and the flag, with no animation. They serve to
    /// sync the button with a HUD state changed elsewhere.
    /// </summary>
    public void ShowHide()
    {
        buttonImage.sprite = hideSprite;
        hideVisible = true;
        HideMoneyAd();
    }

    public void ShowShow()
    {
        buttonImage.sprite = showSprite;
        hideVisible = false;
    }

    public void ToggleShowHide()
    {
        if (hideVisible)
        {
            Hide();
        }
        else
        {
            Show();
        }
        // The flag flips after acting, so it describes the state the HUD has just moved to.
        hideVisible = !hideVisible;
    }
}
