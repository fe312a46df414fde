// Stand-in for 2D Toolkit's UI manager (the engine side of src/tk2dUIManager.cs): turns taps into tk2dUIItem
// presses through the UI cameras and re-lays the screen when its size changes.
using System;
using UnityEngine;

public partial class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;

	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<tk2dUIManager>();
			if (instance == null) instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			return instance;
		}
	}

	public tk2dUIRepaintGroup layoutCameraChildren, layoutOrthoPixelPerfectChildren;
	bool isDirty;
	Vector2 screenSize;
	tk2dUIItem pressed;

	public event Action<tk2dUIManager, Vector2> OnReshape;
	// Raised every frame while a press is held.
	public event Action OnInputUpdate;

	public Vector2 GetScreenSize() { return new Vector2(Screen.width, Screen.height); }

	// The UI camera that sees the object's layer, else the main camera.
	public Camera GetUICameraForControl(GameObject control)
	{
		foreach (var c in FindObjectsOfType<tk2dUICamera>())
			if ((c.FilteredMask & 1 << control.layer) != 0) return c.HostCamera;
		return Camera.main;
	}

	void Update()
	{
		if (screenSize != GetScreenSize())
		{
			screenSize = GetScreenSize();
			isDirty = true;
		}
		AdjustLayout();
		Vector2 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0) && (pressed = ItemAt(pos)) != null) pressed.Press(new tk2dUITouch(pos));
		if (pressed == null) return;
		pressed.Touch = new tk2dUITouch(pos);
		if (OnInputUpdate != null) OnInputUpdate();
		if (!Input.GetMouseButtonUp(0)) return;
		var item = pressed;
		pressed = null;
		item.Release(ItemAt(pos) == item);
	}

	// The enabled item whose collider is hit first, trying the UI cameras from the front one back.
	static tk2dUIItem ItemAt(Vector2 pos)
	{
		var cams = FindObjectsOfType<tk2dUICamera>();
		Array.Sort(cams, (a, b) => b.HostCamera.depth.CompareTo(a.HostCamera.depth));
		foreach (var c in cams)
			if (Hit(c.HostCamera, pos, c.FilteredMask, c.RaycastType, out var item)) return item;
		return cams.Length == 0 && Camera.main != null && Hit(Camera.main, pos, Physics.DefaultRaycastLayers, null, out var found) ? found : null;
	}

	// A camera of no given kind tries 3D colliders, then 2D ones.
	static bool Hit(Camera cam, Vector2 pos, int mask, tk2dUICamera.tk2dRaycastType? kind, out tk2dUIItem item)
	{
		Component c = null;
		if (kind != tk2dUICamera.tk2dRaycastType.Physics2D && Physics.Raycast(cam.ScreenPointToRay(pos), out RaycastHit hit, cam.farClipPlane - cam.nearClipPlane, mask)) c = hit.collider;
		else if (kind != tk2dUICamera.tk2dRaycastType.Physics3D) c = Physics2D.OverlapPoint(cam.ScreenToWorldPoint(pos), mask);
		item = c == null ? null : c.GetComponent<tk2dUIItem>();
		if (item != null && !item.isActiveAndEnabled) item = null;
		return c != null;
	}
}

// Stand-in for the layout group that the manager repaints: it re-places the camera anchors under it.
public class tk2dUIRepaintGroup : MonoBehaviour
{
	public void SignalRepaint()
	{
		foreach (var anchor in GetComponentsInChildren<tk2dCameraAnchor>()) anchor.ForceUpdateTransform();
	}
}

// Stand-in for 2D Toolkit's UI camera: a camera whose layers take taps.
[RequireComponent(typeof(Camera))]
public class tk2dUICamera : MonoBehaviour
{
	public enum tk2dRaycastType { Physics3D, Physics2D }

	public tk2dRaycastType RaycastType;
	public LayerMask raycastLayerMask = -1;

	public Camera HostCamera { get { return GetComponent<Camera>(); } }
	public int FilteredMask { get { return raycastLayerMask & HostCamera.cullingMask; } }
}
