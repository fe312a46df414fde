// Stand-in for 2D Toolkit's UI button: raises its press events for a tap (through tk2dUIManager) or for SimulateClick,
// and on a click calls the method named in the scene on the target object.
using System;
using System.Reflection;
using UnityEngine;

public struct tk2dUITouch
{
	public Vector2 position;
	public tk2dUITouch(Vector2 position) { this.position = position; }
}

public class tk2dUIItem : MonoBehaviour
{
	// When set, a press on a child item presses this one as well.
	public bool registerPressFromChildren;

	// The object whose components get the method of that name called on a click (with this item, if it takes one).
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	public event Action OnDown, OnUp, OnClick, OnRelease;
	public event Action<tk2dUIItem> OnDownUIItem, OnUpUIItem, OnClickUIItem, OnReleaseUIItem;

	public bool IsPressed { get; private set; }
	public tk2dUITouch Touch { get; internal set; }
	public tk2dUIItem ParentUIItem { get { return transform.parent == null ? null : transform.parent.GetComponentInParent<tk2dUIItem>(); } }

	// Input is read by the manager, so one runs while any item is about.
	void OnEnable() { _ = tk2dUIManager.Instance; }

	// A tap on this item: down, then up, click and release.
	public void SimulateClick()
	{
		if (!isActiveAndEnabled) return;
		var cam = tk2dUIManager.Instance.GetUICameraForControl(gameObject);
		Press(new tk2dUITouch(cam == null ? Vector2.zero : (Vector2)cam.WorldToScreenPoint(transform.position)));
		Release(true);
	}

	// Lets go without a click.
	public void Exit()
	{
		if (IsPressed) Release(false);
	}

	internal void Press(tk2dUITouch touch)
	{
		Touch = touch;
		IsPressed = true;
		if (OnDown != null) OnDown();
		if (OnDownUIItem != null) OnDownUIItem(this);
		var parent = ParentUIItem;
		if (parent != null && parent.registerPressFromChildren && !parent.IsPressed) parent.Press(touch);
	}

	internal void Release(bool click)
	{
		IsPressed = false;
		if (OnUp != null) OnUp();
		if (OnUpUIItem != null) OnUpUIItem(this);
		if (click && OnClick != null) OnClick();
		if (click && OnClickUIItem != null) OnClickUIItem(this);
		if (click && sendMessageTarget != null && SendMessageOnClickMethodName != "") SendClickMessage();
		if (OnRelease != null) OnRelease();
		if (OnReleaseUIItem != null) OnReleaseUIItem(this);
		var parent = ParentUIItem;
		if (parent != null && parent.IsPressed) parent.Release(click);
	}

	void SendClickMessage()
	{
		foreach (var b in sendMessageTarget.GetComponents<MonoBehaviour>())
		{
			var m = b.GetType().GetMethod(SendMessageOnClickMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) continue;
			try { m.Invoke(b, m.GetParameters().Length == 1 ? new object[] { this } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}
}
