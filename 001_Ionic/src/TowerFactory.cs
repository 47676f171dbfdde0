/*
 * Holds a serialized list of Tower references set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerFactory : MonoBehaviour
{
    public List<Tower> towerIdMap;
}
