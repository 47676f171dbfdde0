/*
 * Holds a world's map pins and its name label, both set in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WorldController : MonoBehaviour
{
    public List<MapPinController> levelPins;
    public TextMeshProUGUI worldName;
}
