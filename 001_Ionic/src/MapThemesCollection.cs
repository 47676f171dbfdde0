using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MapTheme
{
    public ThemeId id;
    public Sprite empty;
}

[CreateAssetMenu(fileName = "MapThemesCollection", menuName = "Gameplay/Collection/MapThemesCollection", order = 1)]
public class MapThemesCollection : ScriptableObject
{
    public List<MapTheme> themes;

    /// <summary>
    /// The first theme with a matching id wins. Returns null when none match.
    /// </summary>
    public MapTheme GetTheme(ThemeId id)
    {
        for (int i = 0; i < themes.Count; i++)
        {
            if (themes[i].id == id)
            {
                return themes[i];
            }
        }

        return null;
    }
}
