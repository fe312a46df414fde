using System;
using UnityEngine;

public class tk2dUIItemEx : MonoBehaviour 
{
	public tk2dUIItem uiItem;

	public float doubleClickMaxTime = 1f;
	public float longPressMinTime = 1f;

	public event Action OnDoubleClick;
    public event Action<tk2dUIItem> OnDoubleClickUIItem;
    public event Action OnLongPress;
    public event Action<tk2dUIItem> OnLongPressUIItem;

	/// <summary>
	/// -999 keeps the first click from counting as a double click.
	/// </summary>
	private float uiItemPreviousClickTime = -999f;
	private float uiItemDownTime = -999f;

	private void Awake()
	{
		if(uiItem != null)
		{
			uiItem.OnClickUIItem += UIItemClickHandler;
			uiItem.OnDownUIItem += UIItemDownHandler;
		}
	}

	private void UIItemDownHandler(tk2dUIItem uiItem)
	{
		uiItemDownTime = Time.time;
	}

	private void UIItemClickHandler(tk2dUIItem uiItem)
	{
		//double click
		if (Time.time - uiItemPreviousClickTime <= doubleClickMaxTime)
		{
			if(OnDoubleClick != null) OnDoubleClick();
			if(OnDoubleClickUIItem != null) OnDoubleClickUIItem(uiItem);
			uiItemPreviousClickTime = -999f;
		}
		else
		{
			//cache time for next click
			uiItemPreviousClickTime = Time.time;
		}
	}

	private void Update()
	{
		// Fires on every frame the item stays held past longPressMinTime, not just once.
		if(uiItem != null && uiItem.IsPressed && uiItemDownTime + longPressMinTime <= Time.time)
		{
			if(OnLongPress != null) OnLongPress();
			if(OnLongPressUIItem != null) OnLongPressUIItem(uiItem);
		}
	}
}
