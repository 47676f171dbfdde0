/*
 * Holds hitpoint scaling settings: an AnimationCurve, a base of 10 hitpoints and a BigInteger
 * hitpoint value, alongside a private wave number.
 */
using UnityEngine;


public class ProgressionManager : MonoBehaviour
{
    public AnimationCurve hpCurve;
    public int baseHitpoints = 10;
    public System.Numerics.BigInteger hitpoints;
    private System.Numerics.BigInteger _waveNumber;

    public void SetWave(System.Numerics.BigInteger waveNumber)
    {
    }
}
