/*
 * Tracks active booster ids in a list created on first add. Duplicates are ignored, and removal or
 * lookup before any add does nothing or returns false.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterManager : Singleton<BoosterManager>
{
    List<BoosterId> activeBoosters;
    public void AddBooster(BoosterId id)
    {
        if (activeBoosters == null)
            activeBoosters = new List<BoosterId>();

        if (activeBoosters.Contains(id))
            return;

        activeBoosters.Add(id);

    }
    public void RemoveBooster(BoosterId id)
    {
        if (activeBoosters == null)
            return;

        activeBoosters.Remove(id);
    }
    public bool IsBoosterActive(BoosterId id)
    {
        if (activeBoosters == null)
            return false;

        return activeBoosters.Contains(id);
    }
}
