/*
 * Declares enemy movement and immunity flags, enemy type and facing direction, and a serializable
 * spawn rule that pairs an enemy with a weight and an unlock level.
 */
using UnityEngine;

[System.Flags]
public enum EnemyMovementClass
{
    Ground = 1, //0001
    Air = 2,    //0010
}

public enum EnemyType {
    Default,
    Magical
}

[System.Flags]
public enum Immunity {
    /// <summary>
    /// Immunity bits combine with OR, so Physical | Magical gives 3.
    /// </summary>
    None = 0,       //0000
    Physical = 1,   //0001
    Magical = 2,    //0010
}

[System.Serializable]
public struct SpawnRule {
    public EnemyId enemyId;
    public int weight;
    public int levelUnlock;
}

public enum EnemyFacingDirection { 
    Left,
    Right,
}
