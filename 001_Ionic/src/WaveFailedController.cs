/*
 * Runs the wave-lost popup. Unless paused, its countdown restarts the active simulator when it
 * runs out. A Continue button instead spends rubies to resume the wave. Hide records whether a
 * restart should follow, and OnHideComplete acts on that flag. With too few rubies, the countdown
 * pauses while the shop is open and resumes with ten seconds through the shop's callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WaveFailedController : MonoBehaviour
{

    public TextMeshProUGUI title;
    public TextMeshProUGUI restartText;
    public RectMask2D rectMask;
    public TextMeshProUGUI continueText;
    private Vector2 _sizeDelta;
    private const string timerTextFirstPart = "Wave restarts in ";
    private float _timer;
    private float _totalTime;
    private bool _paused;
    private bool _shouldRestart; //false if continue button pressed
    private long continuePrice;
    public void Init(GameplaySimulator simulator, float timeToRestart)
    {
        title.text = "Wave " + simulator.CurrentWave + " lost!";
        restartText.text = timerTextFirstPart + (timeToRestart + 1f).ToString() + "...";
        _timer = timeToRestart;
        _totalTime = timeToRestart;
        _paused = false;
        _shouldRestart = true;

        // Continue is not offered on boss waves.
        Singleton<GlobalManager>.Instance.gameplayUI.continueButton.SetActive(!simulator.WaveStats.bossSpawned);

        // The price doubles with each fail, base times 2^(fails-1), so the third fail costs four
        // times the base.
        continuePrice = (int)Mathf.Pow(2, (simulator.WaveStats.numFails - 1)) * Singleton<GlobalManager>.Instance.settings.continueBaseCost;
        continueText.text = "Continue " + continuePrice;

    }

    void Start() => _sizeDelta = rectMask.rectTransform.sizeDelta;

    private void Update()
    {
        if(_paused)
        {
            return;
        }
        if(_timer > 0)
        {
            _timer -= Time.deltaTime;
            rectMask.rectTransform.sizeDelta = new Vector2(_sizeDelta.x * Mathf.Clamp01(_timer / _totalTime), _sizeDelta.y);
            restartText.text = timerTextFirstPart + (_timer + 1f).ToString("F0") + "...";
            // Timing out requests a restart of the wave.
            if (_timer < 0) Hide(true);
        }
    }

    public void Hide(bool restart = true)
    {
        _timer = -1;
        _paused = true;
        Singleton<GlobalManager>.Instance.gameplayUI.waveFailedPopup.Hide(false);
        _shouldRestart = restart;
    }

    public void OnHideComplete()
    {
        if(_shouldRestart) Singleton<GlobalManager>.Instance.RestartActiveSimulator();
    }

    public void Pause() => _paused = true;
    public void Resume() => _paused = false;

    public void RestartResume()
    {
        Resume();
        // Coming back from the shop gives a fresh 10 seconds to decide.
        _timer = 10;
    }

    public void Continue()
    {
        if (continuePrice <= Singleton<GlobalManager>.Instance.GetRubies())
        {
            Singleton<GlobalManager>.Instance.AddRubies(-continuePrice);
            Singleton<GlobalManager>.Instance.activeSimulator.ContinueAfterFail();
            // Hide(false) stops OnHideComplete from restarting the wave that was just continued.
            Hide(false);
        }
        else
        {
            _paused = true;
            Singleton<GlobalManager>.Instance.OpenShop(RestartResume);
        }
    }
}
