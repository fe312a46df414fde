// Stand-in for 2D Toolkit's camera and camera anchor, on the engine's Camera.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	float zoomFactor = 1f;

	// Zooming in by a factor shrinks the orthographic view by it.
	public float ZoomFactor
	{
		get { return zoomFactor; }
		set
		{
			GetComponent<Camera>().orthographicSize *= zoomFactor / value;
			zoomFactor = value;
		}
	}

	// The world rectangle the camera sees.
	public Rect ScreenExtents
	{
		get
		{
			var cam = GetComponent<Camera>();
			Vector3 min = cam.ViewportToWorldPoint(Vector3.zero), max = cam.ViewportToWorldPoint(new Vector3(1, 1, 0));
			return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		}
	}
}

// Keeps its object at a corner, edge midpoint or centre of the screen, moved by a pixel offset.
public class tk2dCameraAnchor : MonoBehaviour
{
	public tk2dBaseSprite.Anchor AnchorPoint = tk2dBaseSprite.Anchor.UpperLeft;
	public Vector2 AnchorOffsetPixels;

	// The camera whose screen it follows; by default the one above it, else the main one.
	public Camera AnchorCamera { get; set; }

	void Start() { ForceUpdateTransform(); }

	public void ForceUpdateTransform()
	{
		var cam = AnchorCamera != null ? AnchorCamera : GetComponentInParent<Camera>();
		if (cam == null) cam = Camera.main;
		if (cam == null) return;
		int a = (int)AnchorPoint;
		Rect r = cam.pixelRect;
		Vector3 p = cam.ScreenToWorldPoint(new Vector3(r.x + r.width * (a % 3) / 2f + AnchorOffsetPixels.x, r.y + r.height * (a / 3) / 2f + AnchorOffsetPixels.y, 0));
		transform.position = new Vector3(p.x, p.y, transform.position.z);
	}
}
