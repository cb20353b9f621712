/*
 * Fits this camera's viewport to the screen area between two world-space markers as seen by a
 * source camera, and scales its orthographic size to that area's height.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    private Camera mCam;

    void Start ()
    {
        mCam = camera;
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 v0 = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 v1 = sourceCamera.WorldToScreenPoint(bottomRight.position);
            // Viewport values are screen fractions with the origin at the bottom left, so
            // bottomRight gives the bottom edge. Markers at y 600 and 300 on a 1000-pixel-high
            // screen give a y of 0.3 and a height of 0.3.
            Rect rect = new Rect(v0.x / Screen.width, v1.y / Screen.height,
                (v1.x - v0.x) / Screen.width, (v0.y - v1.y) / Screen.height);
            float size = fullSize * rect.height;

            // Values are written only when they differ from the current ones.
            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != size) mCam.orthographicSize = size;
        }
    }
}
