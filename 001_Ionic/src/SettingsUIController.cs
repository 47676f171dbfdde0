/*
 * Shows the player id and the link state, read from the manager whenever UpdateUI is called.
 */
using TMPro;
using UnityEngine;

public class SettingsUIController : MonoBehaviour
{
    public TextMeshProUGUI playfabID;
    public TextMeshProUGUI linkText;
    public void UpdateUI()
    {
        playfabID.text = Singleton<PlayfabManager>.Instance.playfabId;
        linkText.text = Singleton<PlayfabManager>.Instance.loggedIn? "Linked!" : "Link Device";
    }
}
