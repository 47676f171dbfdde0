/*
 * Tweens the camera's orthographic size and local position together with DOTween, each direction
 * using its own curve and duration.
 */
using UnityEngine;
using DG.Tweening;

public class CameraZoomController : MonoBehaviour
{
    public AnimationCurve zoomInCurve;
    public AnimationCurve zoomOutCurve;

    public float zoomInDuration;
    public float zoomOutDuration;

    public void ZoomIn(Vector3 targetPosition, float targetSize)
    {
        var targetaspect = 9.0f / 16.0f;
        var windowaspect = (float)Screen.width / (float)Screen.height;
        var scaleheight = targetaspect / windowaspect;
        // Screens narrower than 9:16 enlarge the size: 1080×2400 gives 0.5625 / 0.45 = 1.25, so
        // size 4 tweens to 5. Wider screens keep a factor of 1.
        scaleheight = Mathf.Max(1, scaleheight);

        Camera camera = GetComponent<Camera>();
        camera.DOOrthoSize(targetSize * scaleheight, zoomInDuration).SetEase(zoomInCurve);
        camera.transform.DOLocalMove(targetPosition, zoomInDuration).SetEase(zoomInCurve);
    }

    public void ZoomOut(Vector3 targetPosition, float targetSize)
    {
        Camera camera = GetComponent<Camera>();
        // Unlike ZoomIn, the target size is used without aspect scaling.
        camera.DOOrthoSize(targetSize, zoomOutDuration).SetEase(zoomOutCurve);
        camera.transform.DOLocalMove(targetPosition, zoomOutDuration).SetEase(zoomOutCurve);
    }
}
