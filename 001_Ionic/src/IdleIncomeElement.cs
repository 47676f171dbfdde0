/*
 * Text slots for one idle-income row, filled by IdleIncomeMenu.Init.
 */
using TMPro;
using UnityEngine;

public class IdleIncomeElement : MonoBehaviour
{

    public TextMeshProUGUI levelName;
    public TextMeshProUGUI income;
    public TextMeshProUGUI currentCoins;
}
