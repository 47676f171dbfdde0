/*
 * Save data nests world, tiers and maps: a world lists tiers, each tier lists maps, and
 * MapSaveData has no fields.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

public class MapSaveData
{
}
public class TierSaveData
{
    public List<MapSaveData> maps;
}

public class WorldSaveData
{
    public List<TierSaveData> tiers;
}
