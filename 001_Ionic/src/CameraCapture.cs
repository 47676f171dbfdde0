/*
 * Holds a camera and texture for captures; TakeHiResShot stores a save name and sets a
 * pending-shot flag.
 */
using UnityEngine;

  

public class CameraCapture : MonoBehaviour
{
    public Texture2D RenderResult;
    public Camera renderCamera;

    private bool takeHiResShot = false;
    private string saveName;

    public void TakeHiResShot(string sname)
    {
        saveName = sname;
        takeHiResShot = true;
    }
}
