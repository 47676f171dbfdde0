/*
 * Holds the fill image and the count label that TapDamage.UpdateUI writes to.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TapDamageController : MonoBehaviour
{
    public Image fill;
    public TextMeshProUGUI number;
}
