using UnityEngine;

public static class RendererExtensions
{
    /// <summary>
    /// Determines whether the Renderer is visible from the specified camera.
    /// </summary>
    /// <returns><c>true</c> if visible from the specified camera; otherwise, <c>false</c>.</returns>
    /// <param name="renderer">Renderer.</param>
    /// <param name="camera">Camera.</param>
    public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
    {
        // Three checks run first: the layer is in the culling mask, the camera's object is active,
        // and the camera is enabled. The frustum test runs only when all three hold.
        bool visible = (camera.cullingMask & (1 << renderer.gameObject.layer)) != 0
            && camera.gameObject.activeInHierarchy
                && camera.enabled;
        if (visible)
        {
            Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(camera);
            // Tests the world-space bounding box against the frustum, so a box partly inside
            // counts as visible. Occluders are not considered.
            return GeometryUtility.TestPlanesAABB(frustumPlanes, renderer.bounds);
        }
        return false;
    }

    /// <summary>
    /// Separate from Tk2dExtensions.CameraFitMode.
    /// </summary>
    public enum CameraFitMode
    {
        None,
        StretchHorizontal,
        StretchVertical,
        StretchBoth
    }

    public static void FitToCamera(this Renderer renderer, Camera camera, CameraFitMode fitMode = CameraFitMode.StretchBoth)
    {
        Vector3 screenMin = camera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 screenMax = camera.ViewportToWorldPoint(new Vector3(1, 1, 0));

        float cameraWidth = screenMax.x - screenMin.x;
        float cameraHeight = screenMax.y - screenMin.y;

        // These bounds are in world space and already include the current scale, so multiplying by
        // the ratio makes the world size match the view. A view 10 wide with a renderer 5 wide at
        // scale 2 gives scale 4. A zero-size axis gives an infinite scale.
        Bounds bounds = renderer.bounds;
        float rendererWidth = bounds.size.x;
        float rendererHeight = bounds.size.y;

        Transform t = renderer.transform;
        Vector3 scale = t.localScale;
        switch (fitMode)
        {
            case CameraFitMode.None:
                break;
            case CameraFitMode.StretchBoth:
                t.localScale = new Vector3((cameraWidth / rendererWidth) * scale.x, (cameraHeight / rendererHeight) * scale.y, scale.z);
                break;
            case CameraFitMode.StretchHorizontal:
                t.localScale = new Vector3((cameraWidth / rendererWidth) * scale.x, scale.y, scale.z);
                break;
            case CameraFitMode.StretchVertical:
                t.localScale = new Vector3(scale.x, (cameraHeight / rendererHeight) * scale.y, scale.z);
                break;
            default:
                break;
        }
    }

    public static void SetAlpha(this SpriteRenderer renderer, float alpha)
    {
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }
}
