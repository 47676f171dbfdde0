// Stand-in for UnityEngine.Tilemaps: tiles kept in a dictionary by cell, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    public sealed class Tilemap : Behaviour
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        // Host-facing: what the scene's tile painting holds.
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                tiles.Remove(position);
            }
            else
            {
                tiles[position] = tile;
            }
        }

        public TileBase GetTile(Vector3Int position)
        {
            return tiles.TryGetValue(position, out TileBase tile) ? tile : null;
        }

        // The smallest block holding every tile (as after CompressBounds).
        public BoundsInt cellBounds
        {
            get
            {
                if (tiles.Count == 0)
                {
                    return new BoundsInt(new Vector3Int(0, 0, 0), new Vector3Int(0, 0, 0));
                }
                Vector3Int lo = new Vector3Int(int.MaxValue, int.MaxValue, int.MaxValue);
                Vector3Int hi = new Vector3Int(int.MinValue, int.MinValue, int.MinValue);
                foreach (Vector3Int p in tiles.Keys)
                {
                    lo = new Vector3Int(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                    hi = new Vector3Int(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
                }
                return new BoundsInt(lo, new Vector3Int(hi.x - lo.x + 1, hi.y - lo.y + 1, hi.z - lo.z + 1));
            }
        }

        // x varies fastest, then y, then z; empty cells are null.
        public TileBase[] GetTilesBlock(BoundsInt bounds)
        {
            Vector3Int s = bounds.size;
            TileBase[] block = new TileBase[Math.Max(0, s.x) * Math.Max(0, s.y) * Math.Max(0, s.z)];
            for (int z = 0; z < s.z; z++)
            {
                for (int y = 0; y < s.y; y++)
                {
                    for (int x = 0; x < s.x; x++)
                    {
                        block[x + y * s.x + z * s.x * s.y] = GetTile(bounds.position + new Vector3Int(x, y, z));
                    }
                }
            }
            return block;
        }

        /// <summary>
        /// Empty here, so nothing is redrawn; in Unity it refreshes every tile of the map.
        /// </summary>
        public void RefreshAllTiles()
        {
        }
    }
}
