/// <summary>
/// Value type; self is true for the row belonging to the local player.
/// </summary>
public struct LeaderboardEntryData {
    public int position;
    public string playerName;
    public int score;
    public bool self; //is this player
}
