/*
 * A component whose Start and Update have empty bodies, holding no state.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BigNumberController : MonoBehaviour
{
    
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
