using UnityEngine;
using TMPro;

/// <summary>
/// Lets the player rename themselves; the input starts with a "..." placeholder.
/// </summary>
public class ChangePlayerNameController : MonoBehaviour
{
    public TextMeshProUGUI currentName;
    public TextMeshProUGUI inputNewName;

    public void Init()
    {
        currentName.text = Singleton<PlayfabManager>.Instance.playerName;
        inputNewName.text = "...";
    }

    public void ChangeName()
    {
        // Sends the typed text as it stands; the untouched "..." placeholder is no name.
        if (inputNewName.text == "...") return;
        Singleton<PlayfabManager>.Instance.UpdateName(inputNewName.text);
    }
}
