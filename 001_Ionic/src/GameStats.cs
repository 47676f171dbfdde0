using System.Collections.Generic;

/// <summary>
/// Lifetime counters of the player's taps and kills.
/// </summary>
public class GameStats : Singleton<GameStats>
{
    public int Taps;
    Dictionary<EnemyId, int> kills = new Dictionary<EnemyId, int>();

    public void AddKill(EnemyId id)
    {
        int count;
        kills.TryGetValue(id, out count);
        kills[id] = count + 1;
    }
}
