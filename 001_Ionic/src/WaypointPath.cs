/*
 * Serializable pairing of a waypoint list with a list of enemy categories.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class WaypointPath
{
    public List<Waypoint> waypoints;
    public List<EnemyCategory> allowedCategories;
}
