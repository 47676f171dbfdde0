/*
 * Fits an orthographic camera to a 9:16 design. On narrower screens it shrinks the orthographic
 * size by the aspect ratio; on wider ones it narrows the viewport to a centred 9:16 column. Start
 * saves the design size, Update reapplies only after the resolution changes, and OnPreCull
 * recomputes the size from the design value before each render.
 */
using UnityEngine;

public class CameraAspectRatioController : MonoBehaviour
{
    void RescaleCamera()
    {
        if (Screen.width == ScreenSizeX && Screen.height == ScreenSizeY)
        {
            return;
        }

        float targetaspect = 9.0f / 16.0f;

        // Ratio of screen aspect to 9:16: 1080×2400 gives 0.45 / 0.5625 = 0.8, so the size shrinks
        // by 0.8.
        float windowaspect = (float)Screen.width / (float)Screen.height / targetaspect;

        var cam = GetComponent<Camera>();

        if (windowaspect < 1.0f)
        {
            var size = cam.orthographicSize;
            size *= windowaspect;
            cam.orthographicSize = size;
        }
        else
        {
            float scalewidth = 1.0f / windowaspect;

            Rect rect = cam.rect;
            rect.width = scalewidth;
            rect.height = 1.0f;
            // Centres the column: 1920×1080 gives ratio 3.16, width 0.316 and x 0.342.
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;
            cam.rect = rect;
        }

        ScreenSizeX = Screen.width;
        ScreenSizeY = Screen.height;
    }

    /// <summary>
    /// Runs before every render; on narrow screens the size is the design size times the ratio.
    /// </summary>
    void OnPreCull()
    {
        float targetaspect = 9.0f / 16.0f;

        float windowaspect = (float)Screen.width / (float)Screen.height / targetaspect;

        var cam = GetComponent<Camera>();
        if (windowaspect < 1.0f)
        {
            var size = designSize;
            size *= windowaspect;
            GetComponent<Camera>().orthographicSize = size;
        }
    }

    int ScreenSizeX;
    int ScreenSizeY;
    float designSize;

    void Start()
    {
        designSize = GetComponent<Camera>().orthographicSize;
        RescaleCamera();
    }

    void Update()
    {
        RescaleCamera();
    }
}
