/*
 * Holds a bonus panel's widgets and cycles its avatar through the configured bonuses, replaying
 * the avatar tween.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BonusUIController : MonoBehaviour
{
    public TextMeshProUGUI unlockText;
    public GameObject buyNowButton;
    public GameObject rerollButton;
    public Image icon;
    public Image bonusAvatar;

    public int iconIndex;

    public void ChangeSprite()
    {
        // Wrapping first keeps the index in range: with 3 bonuses, 5 shows bonus 2 and leaves 3.
        iconIndex = iconIndex % Singleton<GlobalManager>.Instance.settings.bonuses.bonuses.Count;
        bonusAvatar.sprite = Singleton<GlobalManager>.Instance.settings.bonuses.bonuses[iconIndex].avatar;
        iconIndex++;
        bonusAvatar.GetComponent<DG.Tweening.DOTweenAnimation>().DORestart();
    }
}
