/*
 * Editor list of quest templates, each with an id, requirement and reward int lists, an unlocking
 * level and text. GetQuestTemplateById returns the first template whose id matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "QuestCollection", menuName = "Gameplay/Collection/QuestCollection", order = 1)]
public class QuestCollection : ScriptableObject
{
    public List<QuestTemplate> quests;
    public QuestTemplate GetQuestTemplateById(QuestId id)
    {
        // A missing list and an unknown id both give null.
        if (quests == null) return null;

        for (int i = 0; i < quests.Count; ++i)
        {
            if (quests[i].id == id) return quests[i];
        }
        return null;
    }
}



[CreateAssetMenu(fileName = "Quest", menuName = "Quest", order = 1)]
public class QuestTemplate : ScriptableObject
{
    public QuestId id;
    public List<int> requirement;
    public List<int> reward;
    public int levelUnlock; //which level unlocks it
    public string questText;
}
