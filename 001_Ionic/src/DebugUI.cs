/*
 * Shows a speed value prefixed with x, such as x2.5.
 */
using UnityEngine;
using TMPro;

public class DebugUI : MonoBehaviour
{
    public TextMeshProUGUI speedText;

    public void SetSpeed(float speed)
    {
        speedText.text = "x" + speed;
    }
}
