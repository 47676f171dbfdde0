/*
 * SetTheme applies the selected theme from the collection to every tile in this object's Tilemap,
 * and does nothing if the collection has no such theme.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class ThemeSelect : MonoBehaviour
{
    public MapThemesCollection themeCollection;
    public ThemeId selectedTheme;

    public void SetTheme()
    {
        if(themeCollection.GetTheme(selectedTheme) != null)
        {
            Tilemap tilemap = this.GetComponent<Tilemap>();
            BoundsInt bounds = tilemap.cellBounds;
            TileBase[] allTiles = tilemap.GetTilesBlock(bounds);
            for (int x = 0; x < bounds.size.x; x++)
            {
                for (int y = 0; y < bounds.size.y; y++)
                {
                    // GetTilesBlock returns the block flattened with x varying fastest, so cell
                    // (x, y) is at x + y * width.
                    TileBase tile = allTiles[x + y * bounds.size.x];
                    if (tile != null)
                    {
                        // A GenericTile takes the whole theme; any other tile is cast to Tile and
                        // given the theme's empty sprite, so a tile of neither type makes that
                        // cast throw.
                        var genericTile = tile as GenericTile;
                        if(genericTile != null)
                        {
                            genericTile.theme = themeCollection.GetTheme(selectedTheme);
                        }
                        else
                        {
                            ((Tile)tile).sprite = themeCollection.GetTheme(selectedTheme).empty;
                        }
                    }
                }
            }
            tilemap.RefreshAllTiles();
        }
    }
}
