using System;
using UnityEngine;

/// <summary>
/// One selectable reward slot. It passes itself on click so the parent can read the index given by
/// Setup.
/// </summary>
public class DynamicRewardPopUpItem : MonoBehaviour
{
	public tk2dUIItem uiItem;

	private int dynamicRewardIndex;

	public int DynamicRewardIndex
	{
		get
		{
			return dynamicRewardIndex;
		}
	}

	public event Action<DynamicRewardPopUpItem> OnItemClick;

	private void Start()
	{
		uiItem.OnClick += UiItemClickHandler;
	}

	private void UiItemClickHandler()
	{
		if (this.OnItemClick != null)
		{
			this.OnItemClick(this);
		}
	}

	public void Setup(int dynamicRewardIndex)
	{
		this.dynamicRewardIndex = dynamicRewardIndex;
	}
}
