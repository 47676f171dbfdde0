/*
 * Editor-made list of level bonus templates, each pairing a bonus id with an int value, a
 * description and an avatar. GetTemplateById returns the first template carrying the requested id.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelBonusCollection", menuName = "Gameplay/Collection/LevelBonusCollection", order = 1)]
public class LevelBonusCollection : ScriptableObject
{
    public List<LevelBonusTemplate> bonuses;
    public LevelBonusTemplate GetTemplateById(LevelBonusId id)
    {
        // A list never filled in returns null, just as an unknown id does.
        if (bonuses == null) return null;

        for (int i = 0; i < bonuses.Count; i++)
        {
            if (bonuses[i].bonusId == id) return bonuses[i];
        }
        return null;

    }
}

[CreateAssetMenu(fileName = "Bonus", menuName = "Bonus", order = 1)]
public class LevelBonusTemplate : ScriptableObject
{
    public LevelBonusId bonusId;
    public int value;
    public string description;
    public Sprite avatar;
}
