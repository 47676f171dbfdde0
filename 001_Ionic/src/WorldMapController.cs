/*
 * Holds the world map's content transform, world prefabs and world controllers, set in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapController : MonoBehaviour
{
    public RectTransform content;
    public List<GameObject> worldPrefabs;
    public List<WorldController> worlds;
}
