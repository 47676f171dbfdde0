/*
 * Holds the widgets of a single quest row: the title and progress text, the fill bar, the collect
 * and double buttons, and the reward display, all filled in by QuestsUiController.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestUiController : MonoBehaviour
{
    public GameObject collectButton;
    public GameObject doubleButton;
    public TextMeshProUGUI collectText;
    public TextMeshProUGUI questText;
    public TextMeshProUGUI questProgressText;
    public Image questFill;
    public GameObject reward;
    public TextMeshProUGUI rewardValue;
}
