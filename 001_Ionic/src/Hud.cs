using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows or hides a UI screen by toggling both its GameObject and its Canvas, then firing OnShow or
/// OnHide. A Canvas on the same object is required. IsPopup reports the inspector flag.
/// </summary>
public class Hud : MonoBehaviour, IUIType
{
    public bool isPopup = false;

    public UnityEvent OnShow;
    public UnityEvent OnHide;

    public void Show()
    {
        gameObject.SetActive(true);
        gameObject.GetComponent<Canvas>().enabled = true;
        OnShow.Invoke();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        gameObject.GetComponent<Canvas>().enabled = false;
        OnHide.Invoke();
    }
    public bool IsPopup()
    {
        return isPopup;
    }
}
