using System;
using System.Collections.Generic;
using DG.Tweening;
using tk2dRuntime.TileMap;
using UnityEngine;

public class SkillTreeCamera : MonoBehaviour
{
    private const float ZOOM_DURATION = 0.5f;

    /// <summary>
    /// Is invoked when the camera zooms in.
    /// </summary>
    public event Action OnZoomIn;

    /// <summary>
    /// Is invoked when the camera zooms out.
    /// </summary>
    public event Action OnZoomOut;

    /// <summary>
    /// Is invoked continuously when the camera is zooming, with the normalized zoom.
    /// 0 is zoomed in, and 1 is zoomed out.
    /// </summary>
    public event Action<float> OnZoomAdjusted;

    /// <summary>
    /// Which camera to apply the controls to.
    /// </summary>
    public Camera targetCamera;

    /// <summary>
    /// Check against these cameras to see if zooming can be performed.
    /// </summary>
    public List<tk2dUICamera> raycastCameras;

    #region Inertia

    [Header("Inertia")]
    /// <summary>
    /// The higher this value, the more intense the inertia.
    /// </summary>
    public float inertia = 0.1f;

    /// <summary>
    /// The decay rate of the inertia.
    /// </summary>
    public float inertiaDecay = 0.9f;

    /// <summary>
    /// The minimum inches the finger needs to be dragged for inertia to trigger once lifted.
    /// </summary>
    public float inertiaStartThreshold = 0.1f;

    /// <summary>
    /// Allow the pinch to zoom effect.
    /// </summary>
    public bool isPinchZoomEnabled = true;

    private int touchId = -1;
    private float moveSensitivity = 1f;
    private Vector2 inertiaDirection = Vector2.zero;

    #endregion

    #region Bounds

    [Header("Bounds")]
    public bool checkBounds;
    public float worldLeftBound, worldRightBound, worldTopBound, worldBottomBound;

    #endregion

    #region ZoomFocus

    [Header("Zoom")]
    public float zoomedInOrthographicSize, zoomedOutOrthographicSize;
    public float pinchZoomSpeed;

    #endregion

    private bool isScrollEnabled = true;
    private bool isZoomedIn = true;

    private Transform cameraTransform;
    private bool isTouchDown;
    private Vector2 previousTouchPosition;
    private Vector2 previousTouchDownPosition = Vector2.zero;
    private Vector2 touchStartPosition = Vector2.zero;
    private float cameraLimitMinX, cameraLimitMaxX, cameraLimitMinY, cameraLimitMaxY;
    private float inertiaSpeed;
    private int touchCount = 0;
    private float doubleTapThreshold;
    /// <summary>
    /// Set far in the past so the very first tap can never pair with an earlier one.
    /// </summary>
    private float lastTouchDownTime = -99f;
    private float doubleTapTimeThreshold = 0.3f;
    private bool isPinching;
    private float previousPinchDistance;
    private bool isSnapping;

    /// <summary>
    /// A cached ray for physics raycasting.
    /// </summary>
    private Ray ray;

    /// <summary>
    /// A cached raycast hit data structure.
    /// </summary>
    private RaycastHit hit;

    #region Unity Lifecycle Methods

    private void Awake()
    {
        cameraTransform = targetCamera.transform;

        // Sort raycastCameras by descending
        raycastCameras.Sort((a, b) => b.GetComponent<Camera>().depth.CompareTo(a.GetComponent<Camera>().depth));

        RecalculateCameraValues();

        if (Screen.dpi > 0)
        {
            // doubleTapThreshold is a squared pixel distance because it is compared with
            // sqrMagnitude. dpi² × 0.2 is a radius of about 0.45 inch: at 320 dpi it is 20480,
            // about 143 pixels. The fallback of 100 is a 10-pixel radius.
            doubleTapThreshold = Screen.dpi * Screen.dpi * 0.2f;
        }
        else
        {
            doubleTapThreshold = 100f;
        }
    }

    private void Start()
    {
        // The view starts zoomed in on the world origin.
        ZoomIn(new Vector3(0, 0, cameraTransform.position.z), ZOOM_DURATION);
    }

    private void Update()
    {
        if (Input.touchCount == 1)
        {
            // Lifting one finger of a pinch snaps the zoom here.
            if (isPinching)
            {
                SnapZoom();
                isPinching = false;
            }

            // Get the primary touch
            Touch primaryTouch = Input.touches[0];
            Vector2 touchPosition = primaryTouch.position;

            // Mouse down - start tracking touch movement
            if (primaryTouch.phase == TouchPhase.Began)
            {
                // Touches over a UI collider are not tracked, so they neither drag nor count as
                // taps.
                if (RaycastCheck(touchPosition))
                {
                    touchId = primaryTouch.fingerId;
                    previousTouchPosition = touchPosition;

                    touchStartPosition = touchPosition;
                    inertiaDirection = Vector2.zero;
                    inertiaSpeed = 0;

                    if (touchCount == 0)
                    {
                        previousTouchDownPosition = touchPosition;
                        touchCount = 1;
                        lastTouchDownTime = Time.time;
                    }
                    else if (touchCount == 1)
                    {
                        bool isDoubleTap = false;

                        // A second tap counts only if it comes within 0.3 s of the first and
                        // inside doubleTapThreshold. touchCount goes back to 0, so a third tap
                        // starts a new pair.
                        if (lastTouchDownTime + doubleTapTimeThreshold >= Time.time)
                        {
                            if ((touchPosition - previousTouchDownPosition).sqrMagnitude <= doubleTapThreshold)
                            {
                                isDoubleTap = true;
                                touchCount = 0;
                            }
                        }

                        if (isDoubleTap)
                        {
                            ToggleZoom(touchPosition);
                        }
                        else
                        {
                            previousTouchDownPosition = touchPosition;
                            touchCount = 1;
                            lastTouchDownTime = Time.time;
                        }
                    }
                }
            }

            // Mouse pressed - if we are tracking this touch's movements, move the map
            else if (primaryTouch.phase == TouchPhase.Moved)
            {
                if (isScrollEnabled)
                {
                    if (primaryTouch.fingerId == touchId)
                    {
                        // Calculate move difference with sensitivity applied
                        Vector2 offset = (previousTouchPosition - touchPosition) * moveSensitivity;

                        // Apply camera offset
                        Vector3 newTargetCameraPosition = cameraTransform.position;
                        newTargetCameraPosition += new Vector3(offset.x, offset.y, 0);

                        // Check limits
                        if (checkBounds)
                        {
                            // A position that crosses a limit from inside is clamped to that
                            // limit. One already outside, as after a zoom changes the limits, may
                            // not move further out but may move back in. FixedUpdate and
                            // RecalculateCameraValues repeat this rule.
                            if (newTargetCameraPosition.x < cameraLimitMinX)
                            {
                                if (cameraTransform.position.x > cameraLimitMinX)
                                {
                                    newTargetCameraPosition.x = cameraLimitMinX;
                                }
                                else if (newTargetCameraPosition.x < cameraTransform.position.x)
                                {
                                    newTargetCameraPosition.x = cameraTransform.position.x;
                                }
                            }
                            else if (newTargetCameraPosition.x > cameraLimitMaxX)
                            {
                                if (cameraTransform.position.x < cameraLimitMaxX)
                                {
                                    newTargetCameraPosition.x = cameraLimitMaxX;
                                }
                                else if (newTargetCameraPosition.x > cameraTransform.position.x)
                                {
                                    newTargetCameraPosition.x = cameraTransform.position.x;
                                }
                            }

                            if (newTargetCameraPosition.y < cameraLimitMinY)
                            {
                                if (cameraTransform.position.y > cameraLimitMinY)
                                {
                                    newTargetCameraPosition.y = cameraLimitMinY;
                                }
                                else if (newTargetCameraPosition.y < cameraTransform.position.y)
                                {
                                    newTargetCameraPosition.y = cameraTransform.position.y;
                                }
                            }
                            else if (newTargetCameraPosition.y > cameraLimitMaxY)
                            {
                                if (cameraTransform.position.y < cameraLimitMaxY)
                                {
                                    newTargetCameraPosition.y = cameraLimitMaxY;
                                }
                                else if (newTargetCameraPosition.y > cameraTransform.position.y)
                                {
                                    newTargetCameraPosition.y = cameraTransform.position.y;
                                }
                            }
                        }

                        cameraTransform.position = newTargetCameraPosition;

                        previousTouchPosition = touchPosition;
                    }
                }
            }
            else if (primaryTouch.phase == TouchPhase.Ended)
            {
                if (primaryTouch.fingerId == touchId)
                {
                    // previousTouchPosition comes from the last Moved frame, so this is only the
                    // final frame's movement. It has the same sign as the drag offset, so inertia
                    // continues the drag.
                    inertiaDirection = previousTouchPosition - touchPosition;
                    float inertiaDirectionMag = inertiaDirection.magnitude;
                    if (touchCount == 1)
                    {
                        // A touch that travelled beyond the double-tap radius is a drag and cannot
                        // be the first tap of a double tap.
                        if ((touchPosition - previousTouchDownPosition).sqrMagnitude > doubleTapThreshold)
                        {
                            touchCount = 0;
                        }
                    }

                    // Both sides are in squared pixels. At 320 dpi, 0.1 inch is 32 pixels, so the
                    // finger must end more than 32 pixels from where it went down to start
                    // inertia.
                    if ((touchStartPosition - touchPosition).sqrMagnitude > inertiaStartThreshold*inertiaStartThreshold*Screen.dpi*Screen.dpi)
                    {
                        // Speed grows with that last-frame movement in pixels and with the
                        // orthographic size, so a fling covers more world distance when zoomed
                        // out.
                        inertiaSpeed = inertiaDirectionMag*inertia*targetCamera.orthographicSize;
                        inertiaDirection.Normalize();
                    }
                    else
                    {
                        inertiaDirection = Vector2.zero;
                        inertiaSpeed = 0;
                    }

                    touchId = -1;
                }
            }
        }
        else if (Input.touchCount == 2 && isPinchZoomEnabled)
        {
            // With touchId cleared, the finger left after a pinch does not drag until it is lifted
            // and put down again.
            touchId = -1;
            touchCount = 0;

            // Get the primary touch
            Touch primaryTouch = Input.touches[0];
            Touch secondaryTouch = Input.touches[1];

            // Get the distance between the 2 touches.
            float currentPinchDistance = (primaryTouch.position - secondaryTouch.position).magnitude;

            // The first pinch frame only records the distance, so the zoom does not jump from a
            // stale previousPinchDistance.
            if (!isPinching)
            {
                isPinching = true;
                isScrollEnabled = false;
            }
            else
            {
                // Change in pinch distance since the previous frame
                float deltaMagnitudeDiff = currentPinchDistance - previousPinchDistance;

                // Adjust camera ortho size within the zoom limits
                float newZoom = targetCamera.orthographicSize - deltaMagnitudeDiff*pinchZoomSpeed;
                targetCamera.orthographicSize = Mathf.Clamp(newZoom, zoomedInOrthographicSize, zoomedOutOrthographicSize);

                // Recalculate limits
                RecalculateCameraValues();
            }

            previousPinchDistance = currentPinchDistance;
        }
        else
        {
            // No input at all - cancel all cached touches.
            touchId = -1;

            // If we were pinching snap to in or out
            if (isPinching)
            {
                SnapZoom();
                isPinching = false;
            }
        }
    }

    private void FixedUpdate()
    {
        if (isScrollEnabled)
        {
            if (inertiaSpeed > 0.01f)
            {
                Vector2 offset = inertiaDirection* inertiaSpeed*Time.fixedDeltaTime;
                Vector3 newTargetCameraPosition = cameraTransform.position;
                newTargetCameraPosition += new Vector3(offset.x, offset.y, 0);

                // Check limits
                if (checkBounds)
                {
                    if (newTargetCameraPosition.x < cameraLimitMinX)
                    {
                        if (cameraTransform.position.x > cameraLimitMinX)
                        {
                            newTargetCameraPosition.x = cameraLimitMinX;
                        }
                        else if (newTargetCameraPosition.x < cameraTransform.position.x)
                        {
                            newTargetCameraPosition.x = cameraTransform.position.x;
                        }
                    }
                    else if (newTargetCameraPosition.x > cameraLimitMaxX)
                    {
                        if (cameraTransform.position.x < cameraLimitMaxX)
                        {
                            newTargetCameraPosition.x = cameraLimitMaxX;
                        }
                        else if (newTargetCameraPosition.x > cameraTransform.position.x)
                        {
                            newTargetCameraPosition.x = cameraTransform.position.x;
                        }
                    }

                    if (newTargetCameraPosition.y < cameraLimitMinY)
                    {
                        if (cameraTransform.position.y > cameraLimitMinY)
                        {
                            newTargetCameraPosition.y = cameraLimitMinY;
                        }
                        else if (newTargetCameraPosition.y < cameraTransform.position.y)
                        {
                            newTargetCameraPosition.y = cameraTransform.position.y;
                        }
                    }
                    else if (newTargetCameraPosition.y > cameraLimitMaxY)
                    {
                        if (cameraTransform.position.y < cameraLimitMaxY)
                        {
                            newTargetCameraPosition.y = cameraLimitMaxY;
                        }
                        else if (newTargetCameraPosition.y > cameraTransform.position.y)
                        {
                            newTargetCameraPosition.y = cameraTransform.position.y;
                        }
                    }
                }

                cameraTransform.position = newTargetCameraPosition;
                // Speed decays geometrically each fixed step until it drops below 0.01. From 10
                // with a decay of 0.9 that takes 66 steps, about 1.3 s at a 0.02 s fixed step.
                inertiaSpeed = inertiaSpeed*inertiaDecay;
            }
            else
            {
                inertiaSpeed = 0;
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Draw bounds
        if (checkBounds)
        {
            Vector3 topLeft = new Vector3(worldLeftBound, worldTopBound, 0);
            Vector3 topRight = new Vector3(worldRightBound, worldTopBound, 0);
            Vector3 bottomLeft = new Vector3(worldLeftBound, worldBottomBound, 0);
            Vector3 bottomRight = new Vector3(worldRightBound, worldBottomBound, 0);

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(topLeft, topRight);
            Gizmos.DrawLine(topRight, bottomRight);
            Gizmos.DrawLine(bottomRight, bottomLeft);
            Gizmos.DrawLine(bottomLeft, topLeft);
        }
    }

    #endregion

    #region Private Utility Methods

    private void ToggleZoom(Vector2 tapPosition)
    {
        // The zoom below replaces any running snap tween, whose completion callback will not run.
        isSnapping = false;

        if (isZoomedIn)
        {
            // Zoom out to the whole thing
            ZoomOut(cameraTransform.position, ZOOM_DURATION);
        }
        else
        {
            // Zoom into the tapped point
            Vector3 zoomPosition = targetCamera.ScreenToWorldPoint(new Vector3(tapPosition.x, tapPosition.y, 0));
            // Only x and y follow the tap; the camera keeps its depth.
            zoomPosition.z = cameraTransform.position.z;
            ZoomIn(zoomPosition, ZOOM_DURATION);
        }
    }

    private void ZoomIn(Vector3 zoomPosition, float zoomDuration, TweenCallback onCompleteCallback = null)
    {
        // Scrolling is enabled before the tween starts, so its per-step recalculation clamps the
        // camera to the new limits.
        isScrollEnabled = true;
        isZoomedIn = true;
        cameraTransform.DOMove(zoomPosition, zoomDuration).SetEase(Ease.OutQuint);
        DoCameraZoom(zoomedInOrthographicSize, zoomDuration, onCompleteCallback);

        if (OnZoomIn != null)
        {
            OnZoomIn();
        }
    }

    private void ZoomOut(Vector3 zoomPosition, float zoomDuration, TweenCallback onCompleteCallback = null)
    {
        isScrollEnabled = false;
        isZoomedIn = false;
        // The passed position is replaced: zooming out always centres on the world origin and
        // keeps the camera's z.
        zoomPosition = new Vector3(0, 0, cameraTransform.position.z);
        cameraTransform.DOMove(zoomPosition, zoomDuration).SetEase(Ease.OutQuint);
        DoCameraZoom(zoomedOutOrthographicSize, zoomDuration, onCompleteCallback);

        if (OnZoomOut != null)
        {
            OnZoomOut();
        }
    }

    private void SnapZoom()
    {
        // isSnapping is cleared by the zoom tween's completion callback, or by ToggleZoom when its
        // zoom replaces that tween, so further snap requests before then are ignored.
        if (isSnapping)
        {
            return;
        }

        isSnapping = true;

        float normalizedZoom = Mathf.InverseLerp(zoomedInOrthographicSize, zoomedOutOrthographicSize, targetCamera.orthographicSize);
        bool zoomedIn;
        if (isZoomedIn)
        {
            // Hysteresis: from zoomed in, moving more than 10% of the range toward zoomed out
            // snaps out. From zoomed out, moving more than 10% toward zoomed in snaps in.
            if (normalizedZoom > 0.1f)
            {
                zoomedIn = false;
            }
            else
            {
                zoomedIn = true;
            }
        }
        else
        {
            if (normalizedZoom < 0.9f)
            {
                zoomedIn = true;
            }
            else
            {
                zoomedIn = false;
            }
        }

        if (zoomedIn)
        {
            // Duration scales with the distance left. At a normalized zoom of 0.4, zooming in
            // takes 0.2 s and zooming out takes 0.3 s.
            ZoomIn(cameraTransform.position, ZOOM_DURATION*normalizedZoom, delegate()
            {
                isSnapping = false;
            });
        }
        else
        {
            ZoomOut(cameraTransform.position, ZOOM_DURATION*(1 - normalizedZoom), delegate()
            {
                isSnapping = false;
            });
        }
    }

    private void DoCameraZoom(float targetOrthographicSize, float duration, TweenCallback completedCallback = null)
    {
        // Only one orthographic-size tween runs at a time. The id set below lets the next call
        // kill this one.
        DOTween.Kill(targetCamera);

        DOTween.To(
                () => targetCamera.orthographicSize,
                x => targetCamera.orthographicSize = x,
                targetOrthographicSize, duration)
            .SetEase(Ease.OutQuint)
            .SetId(targetCamera)
            .OnUpdate(RecalculateCameraValues)
            .OnComplete(completedCallback);
    }

    private void RecalculateCameraValues()
    {
        // World units per screen pixel. An orthographic size of 5 on a screen 1000 pixels high
        // gives 0.01, so the content stays under the finger.
        moveSensitivity = (targetCamera.orthographicSize*2)/Screen.height;

        // While scrolling is disabled, when zoomed out or pinching, only the sensitivity and the
        // zoom event are updated. Limits and position are left alone.
        if (isScrollEnabled)
        {
            if (checkBounds)
            {
                // Calculate center to edge distance of camera in world coordinates
                Vector3 camBottomLeftWorldPos = targetCamera.ViewportToWorldPoint(Vector3.zero);
                Vector3 camTopRightWorldPos = targetCamera.ViewportToWorldPoint(new Vector3(1, 1, 0));
                float cameraWorldWidth = camTopRightWorldPos.x - camBottomLeftWorldPos.x;
                float cameraWorldHeight = camTopRightWorldPos.y - camBottomLeftWorldPos.y;


                // Calculate camera limits
                cameraLimitMinX = worldLeftBound + cameraWorldWidth/2;
                cameraLimitMaxX = worldRightBound - cameraWorldWidth/2;

                cameraLimitMinY = worldBottomBound + cameraWorldHeight/2;
                cameraLimitMaxY = worldTopBound - cameraWorldHeight/2;

                // Clamp camera position
                Vector3 newTargetCameraPosition = cameraTransform.position;
                if (newTargetCameraPosition.x < cameraLimitMinX)
                {
                    if (cameraTransform.position.x > cameraLimitMinX)
                    {
                        newTargetCameraPosition.x = cameraLimitMinX;
                    }
                    else if (newTargetCameraPosition.x < cameraTransform.position.x)
                    {
                        newTargetCameraPosition.x = cameraTransform.position.x;
                    }
                }
                else if (newTargetCameraPosition.x > cameraLimitMaxX)
                {
                    if (cameraTransform.position.x < cameraLimitMaxX)
                    {
                        newTargetCameraPosition.x = cameraLimitMaxX;
                    }
                    else if (newTargetCameraPosition.x > cameraTransform.position.x)
                    {
                        newTargetCameraPosition.x = cameraTransform.position.x;
                    }
                }

                if (newTargetCameraPosition.y < cameraLimitMinY)
                {
                    if (cameraTransform.position.y > cameraLimitMinY)
                    {
                        newTargetCameraPosition.y = cameraLimitMinY;
                    }
                    else if (newTargetCameraPosition.y < cameraTransform.position.y)
                    {
                        newTargetCameraPosition.y = cameraTransform.position.y;
                    }
                }
                else if (newTargetCameraPosition.y > cameraLimitMaxY)
                {
                    if (cameraTransform.position.y < cameraLimitMaxY)
                    {
                        newTargetCameraPosition.y = cameraLimitMaxY;
                    }
                    else if (newTargetCameraPosition.y > cameraTransform.position.y)
                    {
                        newTargetCameraPosition.y = cameraTransform.position.y;
                    }
                }

                cameraTransform.position = newTargetCameraPosition;
            }
        }

        if (OnZoomAdjusted != null)
        {
            float normalizedZoom = Mathf.InverseLerp(zoomedInOrthographicSize, zoomedOutOrthographicSize, targetCamera.orthographicSize);
            OnZoomAdjusted(normalizedZoom);
        }
    }

    /// <summary>
    /// Check whether the specified screen point falls within any registered UI cameras.
    /// </summary>
    /// <returns><c>true</c>, if the position does not falls in any cameras, <c>false</c> otherwise.</returns>
    /// <param name="screenPos">Screen position to check</param>
    private bool RaycastCheck(Vector2 screenPos)
    {
        // Cameras are checked from highest depth down, following the sort in Awake. Hits on
        // colliders tagged "Blocker" are skipped, so touches there still reach the tree.
        for (int i = 0, count = raycastCameras.Count; i < count; i++)
        {
            tk2dUICamera uiCam = raycastCameras[i];

            if (uiCam.RaycastType == tk2dUICamera.tk2dRaycastType.Physics3D)
            {
                ray = uiCam.HostCamera.ScreenPointToRay(screenPos);
                if (Physics.Raycast(ray, out hit,
                        uiCam.HostCamera.farClipPlane - uiCam.HostCamera.nearClipPlane, uiCam.FilteredMask))
                {
                    if (hit.collider.tag != "Blocker")
                    {
                        return false;
                    }
                }
            }
            else if (uiCam.RaycastType == tk2dUICamera.tk2dRaycastType.Physics2D)
            {
                var collider2d = Physics2D.OverlapPoint(uiCam.HostCamera.ScreenToWorldPoint(screenPos), uiCam.FilteredMask);

                if (collider2d != null)
                {
                    if (collider2d.tag != "Blocker")
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    #endregion
}
