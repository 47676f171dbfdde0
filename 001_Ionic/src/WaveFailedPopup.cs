/*
 * Shows the wave-failed popup with a countdown to restarting the wave, plus options chosen by
 * level. Init resets the timer and the pause flag, prices a continue by how many continues have
 * been used, and picks which option objects to show. Update shrinks the mask and counts down
 * unless paused, and sends WaveFailedTimerExpired once the timer drops below zero. Restart sends
 * the same event at once, and Pause and Resume hold and release the countdown.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DoozyUI;
using UnityEngine.Advertisements;

public class WaveFailedPopup : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI continueCost;
    public GameObject continueButton;

    public GameObject previous;

    public GameObject bossPrevious;

    public GameObject maxWave;

    public RectMask2D rectMask;
    private Vector2 sizeDelta;

    private float timer;
    private float totalTime;

    public const string timerTextFirstPart = "Wave restarts in ";

    GameManager gameManager;

    public void Start()
    {
        // Full mask size, captured once as the base for the shrinking width.
        sizeDelta = rectMask.rectTransform.sizeDelta;
    }

    bool paused;

    public void Init(string titleText, int timeToHide)
    {
        // Found on the first Init and reused afterwards.
        if (gameManager == null)
        {
            gameManager = FindObjectOfType<GameManager>();
        }

        title.text = titleText;

        timerText.text = timerTextFirstPart + timeToHide.ToString() + "...";
        timer = timeToHide;

        totalTime = timeToHide;

        // Cost grows linearly with continues: with continuePlayingCost 100 and two continues
        // already used, the price shown is 300.
        continueCost.text = ((gameManager.numContinues + 1) * gameManager.gameplaySettings.continuePlayingCost).ToString();

        paused = false;

        //only show continue if this is the max level for this user
        bool validatedAsContinueLevel = PlayerData.Instance.WaveLevel == gameManager.currentLevel &&
                               PlayerData.Instance.WaveLevel > 1;
        
        //boss level
        if (gameManager.waveInfo.isBoss)
        {
            // Boss waves never offer continue or the normal previous option; only the
            // boss-specific previous option can appear.
            continueButton.SetActive(false);
            previous.SetActive(false);

            bossPrevious.SetActive(validatedAsContinueLevel);

            // Exactly one of bossPrevious and maxWave is active, depending on whether the level is
            // the player's validated top wave.
            maxWave.SetActive(!validatedAsContinueLevel);
        }
        else //not boss level
        {
            bossPrevious.SetActive(false);

            // Continue and previous appear together only on the player's highest wave above 1;
            // otherwise maxWave shows instead.
            continueButton.SetActive(validatedAsContinueLevel);
            previous.SetActive(validatedAsContinueLevel);

            maxWave.SetActive(!validatedAsContinueLevel);
        }
    }

    void Update()
    {
        if(paused)
            return;

        if (timer > 0)
        {
            timer -= Time.deltaTime;
            // Unlike the wave-complete popup, the mask shrinks every frame whether or not an ad is
            // ready.
            rectMask.rectTransform.sizeDelta = new Vector2(sizeDelta.x * Mathf.Clamp01(timer / totalTime), sizeDelta.y);
            timerText.text = timerTextFirstPart + timer.ToString("F0") + "...";

            if (timer < 0)
            {
                UIManager.SendGameEvent("WaveFailedTimerExpired");
            }
        }
    }

    public void Restart()
    {
        // Setting -1 keeps Update from counting down or sending the event a second time.
        timer = -1;
        UIManager.SendGameEvent("WaveFailedTimerExpired");
    }

    public void Pause()
    {
        paused = true;
    }

    public void Resume()
    {
        paused = false;
    }
}
