/*
 * Component that puts a given string into its TextMeshPro text.
 */
using UnityEngine;
using TMPro;

public class BaseController : MonoBehaviour
{
    public TextMeshPro tmpText;
    public void SetText(string text)
    {
        tmpText.text = text;
    }
}
