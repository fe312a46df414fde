using UnityEngine;

/// <summary>
/// Rectangle area that stretches to the camera's screen extents along one axis before use.
/// </summary>
public class AutoFitCameraArea : RectangleArea {
    public enum AutoFitType { None, FitWidth, FitHeight }

    public AutoFitType type = AutoFitType.None;
    public tk2dCamera baseCamera;
    public float margin = 0;

    void Awake() {
        AutoFit();
    }

    void AutoFit() {
        var t = transform;
        var extents = baseCamera.ScreenExtents;

        // Only the chosen axis is centred and resized, and the other dimension keeps its value.
        // For example, a screen width of 20 with margin 1 gives a width of 18.
        if (type == AutoFitType.FitWidth) {
            var screenWidth = extents.width;
            t.position = new Vector3(extents.center.x, t.position.y, t.position.z);
            width = screenWidth - margin * 2f;
        } else if (type == AutoFitType.FitHeight) {
            var screenHeight = extents.height;
            t.position = new Vector3(t.position.x, extents.center.y, t.position.z);
            height = screenHeight - margin * 2f;
        }
    }
}
