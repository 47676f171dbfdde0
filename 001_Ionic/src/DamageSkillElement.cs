/*
 * Upgrade row for tap damage. Init caches the managers, fills the current, bonus and cost texts,
 * and colours the cost red when coins fall short. Upgrade spends the cached cost and raises the
 * damage. It then calls Init again so texts and cost match the new level. Init must run before the
 * first Upgrade, because the cost and the manager references are set only there.
 */
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;

public class DamageSkillElement : MonoBehaviour
{
    public TextMeshProUGUI currentValue, upgradeValue, upgradeCost;
    public DOTweenAnimation upgradeAnim;

    SoundManager soundManager;
    GameManager gameManager;
    BigInteger upgrade;

    public void Init()
    {
        if(gameManager == null)
            gameManager = FindObjectOfType<GameManager>();
        if (soundManager == null)
            soundManager = FindObjectOfType<SoundManager>();

        currentValue.text = Utils.GetFormattedCost(gameManager.tapDamageManager.damage);
        upgradeValue.text = "+" + Utils.GetFormattedCost(gameManager.tapDamageManager.GetDamageUpgrade());
        upgrade = gameManager.tapDamageManager.damageUpgradeCost;
        upgradeCost.text = Utils.GetFormattedCost(upgrade);
        // The comparison runs on BigInteger values, so large coin counts are compared without
        // overflow.
        upgradeCost.color = upgrade > PlayerData.Instance.Coins ? Color.red : Color.white;
    }

    public void Upgrade()
    {
        if(upgrade <= PlayerData.Instance.Coins)
        {
            PlayerData.Instance.Coins -= upgrade;
            gameManager.tapDamageManager.UpgradeDamage();
            soundManager.PlayUpgradeTapDamage();
            PlayerData.Instance.MakeAchievementProgress("damageUpgrades", 1);
            // Re-reading the state here also refreshes the cached cost, so the next press checks
            // the new price.
            Init();
            upgradeAnim.DORestart();
            // Tweens toward the text Init has just written, scrambling digits on the way for a
            // short roll effect.
            currentValue.DOText(currentValue.text, 0.1f, false, ScrambleMode.Numerals);
        }
        else
        {
            UIManager.SendGameEvent("ShowNotEnoughCoins");
        }
    }
}
