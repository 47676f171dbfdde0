/*
 * Runs a shrinking countdown bar. Init tweens the mask width from the full width to zero over the
 * given time, rewriting the seconds label at each step, and schedules Completed to set the flag at
 * the end. Init first calls Stop, which kills the tween by id and cancels the pending call, so
 * restarts never overlap.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CountdownController : MonoBehaviour
{
    public TextMeshProUGUI countdownText;
    public RectMask2D rectMask;
    public bool completed;

    private Vector2 _sizeDelta;
    private float total;
    private bool initialized = false;
    private float currentSize;
    int tweenId;
    private string text;

    void Awake()
    {
        _sizeDelta = rectMask.rectTransform.sizeDelta;
        initialized = true;
    }

    public void Init(float time, string baseText)
    {
        completed = false;
        Stop();
        total = time;
        // After Awake, the width saved there is used, so a restart never begins from a half-shrunk
        // bar.
        currentSize = (initialized) ? _sizeDelta.x : rectMask.rectTransform.sizeDelta.x;
        float startSize = currentSize;
        // Sets DOTween's default ease for every tween created afterwards, not only this one.
        DOTween.defaultEaseType = Ease.Linear;
        tweenId = GetHashCode();
        DOTween.To(() => currentSize, x =>
        {
            currentSize = x;      
            rectMask.rectTransform.sizeDelta = new Vector2 (currentSize, _sizeDelta.y);
            
            var percent = currentSize / startSize;
            // With total 5 and the bar at 60%, 0.6 × 5 + 1 = 4 shows 4s; the clamp keeps the
            // number between 1 and 10.
            countdownText.text = baseText + Mathf.Clamp(percent * total + 1, 1, 10).ToString("F0") + "s";
        }
        , 0, time).intId = tweenId;
        
        Invoke("Completed", time);
    }

    public void Completed()
    {
        completed = true;
    }

    public void Stop()
    {
        // Before Awake, no tween has been started.
        if(initialized)
            DOTween.Kill(tweenId, false);
        CancelInvoke();
    }
}
