/*
 * Maps tower ids to avatar sprites. GetSpriteForId scans the list in order, so the first entry
 * with a matching id wins, and null is returned when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TowerAvatar
{
    public TowerId id;
    public Sprite sprite;
}

[CreateAssetMenu(fileName = "TowerAvatarCollection", menuName = "Gameplay/Collection/TowerAvatarCollection", order = 1)]
public class TowerAvatarCollection : ScriptableObject
{
    public List<TowerAvatar> avatars;

    public Sprite GetSpriteForId(TowerId id)
    {
        for (int i = 0; i < avatars.Count; i++)
        {
            if (avatars[i].id == id)
            {
                return avatars[i].sprite;
            }
        }

        return null;
    }
}
