/*
 * Serializable waypoint types: a path is a list of 2D positions, each with an enemy facing
 * direction, plus the list of enemy categories allowed on it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct WaypointData {
    public Vector2 position;
    public EnemyFacingDirection enemyFacingDirection;
}

[System.Serializable]
public struct WaypointDataPath {
    public List<WaypointData> path;
    public List<EnemyCategory> allowedCategories;
}
