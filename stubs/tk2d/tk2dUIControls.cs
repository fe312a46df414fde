// Stand-in for 2D Toolkit's UI controls: progress bar, scrollable area and toggle button; nothing is drawn.
using System;
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
	[SerializeField] float percent;

	public float Value { get { return percent; } set { percent = Mathf.Clamp01(value); } }
}

public class tk2dUIToggleButton : MonoBehaviour
{
	public GameObject onStateGO, offStateGO;
	[SerializeField] bool isOn = true;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			isOn = value;
			if (onStateGO != null) onStateGO.SetActive(value);
			if (offStateGO != null) offStateGO.SetActive(!value);
		}
	}
}

// Scrolls its content container along one axis: Value 0 shows the start, 1 the end.
public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;
	[SerializeField] tk2dUILayoutContainer contentLayoutContainer;
	[SerializeField] float contentLength, visibleAreaLength, percent;

	public event Action<tk2dUIScrollableArea> OnScroll;

	// The layout container of the content; a stacking one is put there when the content has none.
	public tk2dUILayoutContainer ContentLayoutContainer
	{
		get
		{
			if (contentLayoutContainer == null) contentLayoutContainer = contentContainer.GetComponent<tk2dUILayoutContainer>();
			if (contentLayoutContainer == null) contentLayoutContainer = contentContainer.AddComponent<tk2dUILayoutContainerSizer>();
			return contentLayoutContainer;
		}
	}

	public float ContentLength { get { return contentLength; } set { contentLength = value; Place(); } }
	public float VisibleAreaLength { get { return visibleAreaLength; } set { visibleAreaLength = value; Place(); } }

	public float Value
	{
		get { return percent; }
		set
		{
			value = Mathf.Clamp01(value);
			if (value == percent) return;
			percent = value;
			Place();
			if (OnScroll != null) OnScroll(this);
		}
	}

	public float MeasureContentLength()
	{
		Vector2 size = ContentLayoutContainer.GetInnerSize();
		return scrollAxes == Axes.YAxis ? size.y : size.x;
	}

	void Place()
	{
		float offset = percent * Mathf.Max(0, contentLength - visibleAreaLength);
		Vector3 p = contentContainer.transform.localPosition;
		if (scrollAxes == Axes.YAxis) p.y = offset;
		else p.x = -offset;
		contentContainer.transform.localPosition = p;
	}
}
