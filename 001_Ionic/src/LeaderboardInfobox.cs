/*
 * A plain holder of UI references for one leaderboard row, with no logic, so callers fill the
 * fields themselves.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardInfobox : MonoBehaviour
{
    public TextMeshProUGUI position;
    public TextMeshProUGUI playerName;
    public Text basicPlayerName;
    public TextMeshProUGUI wave;
    public Image playerAvatar;

}
