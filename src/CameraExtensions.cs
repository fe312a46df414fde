using UnityEngine;

public static class CameraExtensions
{
    /// <summary>
    /// Gets the camera viewport size in world units. This assume it is an orthographic camera and the z of the 
    /// game camera is 0.
    /// </summary>
    /// <returns>Camera view port size in world units.</returns>
    /// <param name="camera">Camera.</param>
    public static Vector2 GetViewportSize(this Camera camera)
    {
        // For an orthographic camera, orthographicSize 5 and aspect 1.5 give 15 by 10 world units.
        Vector3 screenMin = camera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 screenMax = camera.ViewportToWorldPoint(new Vector3(1, 1, 0));
        float worldWidth = screenMax.x - screenMin.x;
        float worldHeight = screenMax.y - screenMin.y;
        return new Vector2(worldWidth, worldHeight);
    }

    /// <summary>
    /// Gets the camera viewport in world as Rect (x and y as left and bottom). This assume it is a 2D camera.
    /// </summary>
    /// <returns>The viewport rect2 d.</returns>
    /// <param name="camera">Camera.</param>
    public static Rect GetViewportRect2D(this Camera camera)
    {
        Vector3 screenMin = camera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 screenMax = camera.ViewportToWorldPoint(new Vector3(1, 1, 0));
        float worldWidth = screenMax.x - screenMin.x;
        float worldHeight = screenMax.y - screenMin.y;
        // x and y are the world position of the bottom-left corner; the same orthographic
        // assumption applies.
        return new Rect(screenMin.x, screenMin.y, worldWidth, worldHeight);
    }
}
