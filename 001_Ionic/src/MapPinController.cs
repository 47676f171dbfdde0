using TMPro;
using UnityEngine;

/// <summary>
/// A world-map pin. Its simulator is set by Init when the level is unlocked, after the pin's Start
/// has run, so Init subscribes to the simulator here.
/// </summary>
public class MapPinController : LevelPin
{
    public TextMeshProUGUI levelName;
    public TextMeshProUGUI disabledLevelName;
    public TextMeshProUGUI disabledCrowns;
    public GameObject enabledObj;
    public GameObject disabledObj;

    /// <summary>
    /// Shows the wave progress and idle income of a level that has been started.
    /// </summary>
    public bool showData
    {
        get { return waveProgress.gameObject.activeSelf; }
        set
        {
            waveProgress.gameObject.SetActive(value);
            incomeProgress.gameObject.SetActive(value);
            waveNumberText.gameObject.SetActive(value);
            incomeText.gameObject.SetActive(value);
        }
    }

    public void Init(GameplaySimulator sim)
    {
        simulator = sim;
        Start();
    }
}
