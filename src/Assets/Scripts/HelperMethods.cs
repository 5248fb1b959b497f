/*
 * Tests whether a world point lies strictly inside a camera's viewport, which spans 0 to 1 on each
 * axis; points on the edges count as outside.
 */
using UnityEngine;

public static class HelperMethods
{
    public static bool PointInCameraView(Camera cam, Vector3 point)
    {
        Vector2 viewportPoint = cam.WorldToViewportPoint(point);
        if (viewportPoint.x > 0 && viewportPoint.x < 1 && viewportPoint.y > 0 && viewportPoint.y < 1)
        {
            return true;
        }
        return false;
    }
}
