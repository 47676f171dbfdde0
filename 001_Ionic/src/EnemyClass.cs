/// <summary>
/// Serializable enum whose only named member is None, with value zero.
/// </summary>
[System.Serializable]
public enum EnemyClass {
    None
}
