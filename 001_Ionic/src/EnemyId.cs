/// <summary>
/// Serializable list of fifteen enemy kinds, numbered implicitly from zero, so inserting a member
/// shifts all the later values.
/// </summary>
[System.Serializable]
public enum EnemyId {
    Snailien,
    Ufo,
    Shroomy,
    Ghost,
    Owlee,
    Guardian,
    BadTurtle,
    Vampire,
    Trojan,
    Wizard,
    Dragon,
    GoldGoblin,
    Zeppelin,
    Centurion,
    LichKing,
}
