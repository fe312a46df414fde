// Stand-in for 2D Toolkit's UI layouts: bounds boxes that containers stack; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dUILayout : MonoBehaviour
{
	// Corners of the box in the object's local space.
	public Vector3 bMin, bMax;

	public event Action<Vector3, Vector3> OnReshape;

	public Vector3 GetMinBounds() { return transform.TransformPoint(bMin); }
	public Vector3 GetMaxBounds() { return transform.TransformPoint(bMax); }

	public void SetBounds(Vector3 pMin, Vector3 pMax) { Reshape(pMin - GetMinBounds(), pMax - GetMaxBounds(), true); }

	// Moves the corners by world deltas: an equal move of both moves the object with its contents, otherwise the box changes size.
	public virtual void Reshape(Vector3 dMin, Vector3 dMax, bool updateChildren)
	{
		if (dMin == dMax) transform.position += dMin;
		else
		{
			Vector3 pMin = GetMinBounds() + dMin, pMax = GetMaxBounds() + dMax;
			bMin = transform.InverseTransformPoint(pMin);
			bMax = transform.InverseTransformPoint(pMax);
		}
		if (OnReshape != null) OnReshape(dMin, dMax);
	}
}

[Serializable]
public class tk2dUILayoutItem
{
	public tk2dUILayout layout;
	public GameObject gameObj;
	public bool fixedSize;

	public static tk2dUILayoutItem FixedSizeLayoutItem() { return new tk2dUILayoutItem { fixedSize = true }; }
}

public abstract class tk2dUILayoutContainer : tk2dUILayout
{
	public List<tk2dUILayoutItem> layoutItems = new List<tk2dUILayoutItem>();
	// Room the laid out children take, set by DoChildLayout.
	protected Vector2 innerSize;

	public int ItemCount { get { return layoutItems.Count; } }
	public Vector2 GetInnerSize() { return innerSize; }

	public void AddLayout(tk2dUILayout layout, tk2dUILayoutItem item) { AddLayoutAtIndex(layout, item, layoutItems.Count); }

	public void AddLayoutAtIndex(tk2dUILayout layout, tk2dUILayoutItem item, int index)
	{
		item.layout = layout;
		item.gameObj = layout.gameObject;
		layout.transform.SetParent(transform);
		layoutItems.Insert(Mathf.Clamp(index, 0, layoutItems.Count), item);
		Refresh();
	}

	public void RemoveLayout(tk2dUILayout layout)
	{
		layoutItems.RemoveAll(item => item.layout == layout);
		Refresh();
	}

	public void Refresh() { DoChildLayout(); }

	public override void Reshape(Vector3 dMin, Vector3 dMax, bool updateChildren)
	{
		base.Reshape(dMin, dMax, updateChildren);
		if (updateChildren) DoChildLayout();
	}

	protected abstract void DoChildLayout();
}

// Stacks the active children top down (or left to right when horizontal), each keeping its size;
// children that are not of fixed size are stretched across.
public class tk2dUILayoutContainerSizer : tk2dUILayoutContainer
{
	public bool horizontal;

	protected override void DoChildLayout()
	{
		float at = 0;
		foreach (var item in layoutItems)
		{
			if (item.layout == null || !item.gameObj.activeSelf) continue;
			Vector3 min = transform.InverseTransformPoint(item.layout.GetMinBounds()), max = transform.InverseTransformPoint(item.layout.GetMaxBounds());
			if (horizontal)
			{
				float w = max.x - min.x;
				min.x = bMin.x + at;
				max.x = min.x + w;
				at += w;
				if (!item.fixedSize) { min.y = bMin.y; max.y = bMax.y; }
			}
			else
			{
				float h = max.y - min.y;
				max.y = bMax.y - at;
				min.y = max.y - h;
				at += h;
				if (!item.fixedSize) { min.x = bMin.x; max.x = bMax.x; }
			}
			item.layout.SetBounds(transform.TransformPoint(min), transform.TransformPoint(max));
		}
		innerSize = horizontal ? new Vector2(at, bMax.y - bMin.y) : new Vector2(bMax.x - bMin.x, at);
	}
}
