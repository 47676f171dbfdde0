/*
 * UI references for one leaderboard row: position, player name, score text and background image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCrownLeaderboardEntry : MonoBehaviour
{
    /// <summary>
    /// Text fields are set from outside; the class has no logic.
    /// </summary>
    public TextMeshProUGUI position;
    public TextMeshProUGUI playername;
    public TextMeshProUGUI score;
    public Image background;
}
