/*
 * Holds the on/off sprites, target image and label for a settings toggle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsToggle : MonoBehaviour
{
    public Sprite onSprite;
    public Sprite offSprite;
    public Image target;
    public TextMeshProUGUI toggleText;
}
