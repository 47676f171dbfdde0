/*
 * Fills a scrolling crowns leaderboard. Init asks PlayfabManager for entries with LoadEntries as
 * the callback. LoadEntries replaces every row with one per entry, stripes alternate rows, marks
 * the player's own row yellow and scrolls to it.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CrownsLeaderboardController : MonoBehaviour
{
   public GameObject content;
    public GameObject playerEntryPrefab;
    public GameObject loadingText;

    private List<PlayerCrownLeaderboardEntry> entries;
    

    public void Init()
    {

        Singleton<PlayfabManager>.Instance.GetCrownsLeaderboard(LoadEntries);
        // Rows from an earlier load stay on screen during a refresh, so the loading text shows
        // only before the first load.
        if (entries == null || entries.Count == 0)
            loadingText.SetActive(true);
    }

    public void LoadEntries(List<LeaderboardEntryData> entriesData)
    {
        loadingText.SetActive(false);
        if (entries == null)
            entries = new List<PlayerCrownLeaderboardEntry>();

        for (int i = 0; i < entries.Count; i++)
        {
            // Old rows are destroyed at once, before the new ones join the content.
            DestroyImmediate(entries[i].gameObject);
        }
        entries.Clear();

        int mainPlayerPosition = 0;
        for (int i = 0; i < entriesData.Count; i++)
        {
            var entry = Instantiate(playerEntryPrefab, content.transform).GetComponent<PlayerCrownLeaderboardEntry>();

            entries.Add(entry);

            entry.playername.text = entriesData[i].playerName;
            entry.position.text = entriesData[i].position.ToString();
            entry.score.text = entriesData[i].score.ToString();

            if (i % 2 == 0)
            {
                var color = entry.background.color;
                // Rows at even indexes, starting with the top one, get half their alpha, so 1
                // becomes 0.5.
                color.a /= 2.0f;
                entry.background.color = color;
            }

            if(entriesData[i].self)
            {
                entry.playername.color = Color.yellow;
                entry.position.color = Color.yellow;
                // Stays 0 when no entry is the player's, which leaves the list at the top.
                mainPlayerPosition = i;
            }
        }

        // In a ScrollRect, 1 means the top and 0 the bottom: the first row gives 1, row 5 of 21 gives
        // 0.8, and an empty or one-row list stays at the top.
        content.transform.parent.GetComponentInParent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition =
            1f - ((float)mainPlayerPosition) / Mathf.Max(1, entriesData.Count - 1);
    }
}
