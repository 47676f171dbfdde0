/*
 * Shows a level's leaderboard. Init asks the PlayfabManager singleton for that level's entries and
 * passes LoadEntries as the callback. LoadEntries rebuilds the visible rows from the returned
 * data. Rows are instantiated from a prefab under content and kept in entries, so the next load
 * can destroy them first.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LevelLeaderboard : MonoBehaviour
{
    public GameObject content;
    public GameObject playerEntryPrefab;
    public GameObject loadingText;
    public TextMeshProUGUI title;
    private List<PlayerCrownLeaderboardEntry> entries;

    public void Init(string leveId)
    {
        Singleton<PlayfabManager>.Instance.GetLevelLeaderboard(leveId, LoadEntries);

        // The loading text appears only when no rows are shown yet, so earlier rows stay visible
        // while new data loads.
        if(entries == null || entries.Count == 0)
        {
            loadingText.SetActive(true);
        }
    }

    public void LoadEntries(List<LeaderboardEntryData> entriesData)
    {
        loadingText.SetActive(false);
        
        if(entries == null)
        {
            entries = new List<PlayerCrownLeaderboardEntry>();
        }

        // Old rows are destroyed immediately and the list is cleared, so a reload replaces rows
        // instead of appending. An empty entriesData leaves the board empty.
        for (int i = 0; i < entries.Count; i++)
        {
            DestroyImmediate(entries[i].gameObject);
        }

        entries.Clear();

        for (int i = 0; i < entriesData.Count; i++)
        {
            GameObject entryGo = Instantiate(playerEntryPrefab, content.transform);
            PlayerCrownLeaderboardEntry entryScript = entryGo.GetComponent<PlayerCrownLeaderboardEntry>();
            
            entries.Add(entryScript);
            entryScript.playername.text = entriesData[i].playerName;
            entryScript.position.text = entriesData[i].position.ToString();
            entryScript.score.text = entriesData[i].score.ToString();

            // Rows 0, 2, 4 and so on get half the prefab's background alpha, so 1 becomes 0.5 and
            // the list alternates in shade.
            if(i % 2 == 0)
            {
                Color color = entryScript.background.color;
                color.a /= 2f;
                entryScript.background.color = color;
            }
            
            // The player's own row shows name and position in yellow.
            if(entriesData[i].self)
            {
                entryScript.playername.color = Color.yellow;
                entryScript.position.color = Color.yellow;
            }
        }
    }
}
