/*
 * A tilemap tile whose only added data is a MapTheme reference.
 */
using UnityEngine.Tilemaps;

/// <summary>
/// Tile that carries the MapTheme it was placed with.
/// </summary>
public class GenericTile : TileBase
{
    public MapTheme theme;
}
