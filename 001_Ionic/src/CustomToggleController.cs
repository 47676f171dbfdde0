/*
 * Flips or forces a boolean and fires the UnityEvent that matches the new state; SimpleToggle is
 * the parameterless flip.
 */
using UnityEngine;
using UnityEngine.Events;

public class CustomToggleController : MonoBehaviour
{
    [HideInInspector]
    public bool isOn;

    public UnityEvent ToggleOn;
    public UnityEvent ToggleOff;

    public void SimpleToggle()
    {
        Toggle();
    }

    public void Toggle(bool forcedVal = false, bool val = false)
    {
        // When forcedVal is set, val overwrites the flip, so an event still fires even if the
        // state ends up unchanged.
        isOn = !isOn;
        if (forcedVal)
            isOn = val;
        if (isOn == true)
        {
            ToggleOn.Invoke();
        }
        else
        {
            ToggleOff.Invoke();
        }
    }
}
