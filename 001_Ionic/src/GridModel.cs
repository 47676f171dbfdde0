/*
 * Plain data holder for the grid size and each cell's Tower, Road or Chest role.
 */
using UnityEngine;

public class GridModel
{
    public int sizeX;
    public int sizeY;

    public GridObject[,] layout;

    public enum GridObject
    {
        Tower,
        Road,
        Chest,
    };
}
