/*
 * Animates a TextMeshPro number toward a new target. Setting Value takes the number now shown as
 * the start and restarts the timer. Update then interpolates toward the target and snaps to it
 * exactly once the timer runs out.
 */
using DesignPatterns.Observer;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class Counter : MonoBehaviour
{
    public float timeToAnimate;
    float timer;

    long startValue;
    long currentValue;
    long targetValue;

    TextMeshProUGUI tmpText;

    public long Value
    {
        get { return targetValue; }
        set
        {
            targetValue = value;
            timer = timeToAnimate;
            startValue = currentValue;
        }
    }

    void Start()
    {
        tmpText = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        if (timer > 0)
        {
            if(currentValue != targetValue)
            {
                timer -= Time.deltaTime;
                // Progress is the elapsed fraction of the timer: with timeToAnimate 2 and timer
                // 0.5 it is 0.75, so a count from 0 to 100 shows 75.
                currentValue = (long)Mathf.Lerp(startValue, targetValue, 1f - (timer / timeToAnimate));
                tmpText.text = currentValue.ToString();
            }
            if (timer <= 0)
            {
                currentValue = targetValue;
                tmpText.text = currentValue.ToString();
            }
        }
    }
}
