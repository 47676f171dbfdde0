/*
 * Holds an editor-made table of booster ids and long values. GetValueForId scans the table in list
 * order and returns the value of the first entry whose id matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BoosterValue
{
    public BoosterId id;
    public long value;
}

[CreateAssetMenu(fileName = "BoosterData", menuName = "Gameplay/BoosterData", order = 1)]
public class BoosterData : ScriptableObject
{
    public List<BoosterValue> boosterValues;

    public long GetValueForId(BoosterId id)
    {
        for(int i = 0; i < boosterValues.Count; i++)
        {
            if (boosterValues[i].id == id) return boosterValues[i].value;
        }
        // An id that is not in the list returns 0 rather than an error.
        return 0;
    }
}
