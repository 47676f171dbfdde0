/*
 * ShowText clears the text field, then types displayText into it at a linear rate over time
 * seconds.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class SpeechTextController : MonoBehaviour
{
    public string displayText;
    public float time;
    public TextMeshProUGUI textField;

    public void ShowText()
    {
        textField.text = "";
        textField.DOText(displayText, time).SetEase(Ease.Linear);
    }
}
