/*
 * Builds the crab tab's rows into a tk2d layout sizer and sizes the scroll area to fit them. Init
 * runs only once: it creates the rows, subscribes to special slot unlocks, and measures the
 * visible length. After that, each unlock appends a row and each re-enable refreshes the layout. A
 * prestige reset destroys every row and rebuilds the list from the current slot state.
 */
using UnityEngine;

/// <summary>
/// Crab tab list: one row per player crab slot, in slot order, then a row per unlocked special crab.
/// </summary>
public class PlayerCreatureUpgradeList : MonoBehaviour
{
	public PlayerCreatureUpgradeListItem listItemTemplate;

	public SpecialCreatureUpgradeListItem specialListItemTemplate;

	public tk2dUIScrollableArea scrollableArea;

	public tk2dUILayoutContainerSizer layoutContainerSizer;

	/// <summary>
	/// Set at the end of Init. It keeps the rows and unlock subscriptions from being created twice,
	/// and it stops OnEnable from refreshing before any rows exist.
	/// </summary>
	private bool isInit;

	public void Init()
	{
		if (isInit)
		{
			return;
		}
		AddAllItems();
		foreach (CreatureSlot slot in SpecialCreatureSystem.Instance.CreatureSlots)
		{
			slot.OnUnlocked += SpecialSlotUnlockedHandler;
		}
		// The length is measured after AddAllItems has refreshed the sizer, so it spans every row
		// created here.
		scrollableArea.VisibleAreaLength = layoutContainerSizer.GetMaxBounds().y - layoutContainerSizer.GetMinBounds().y;
		isInit = true;
	}

	private void OnEnable()
	{
		if (isInit)
		{
			layoutContainerSizer.Refresh();
		}
	}

	private void AddAllItems()
	{
		PlayerCreatureSlot[] slots = PlayerCreatureSystem.Instance.CreatureSlots;
		for (int i = 0; i < slots.Length; i++)
		{
			PlayerCreatureUpgradeListItem item = Object.Instantiate(listItemTemplate);
			// Each row is inserted at the current item count, which appends it and keeps the rows
			// in slot order.
			layoutContainerSizer.AddLayoutAtIndex(item.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), layoutContainerSizer.ItemCount);
			item.transform.SetLocalPositionZ(0f);
			// The index is the row's position in the player slot array, and the row stores it for
			// recording evolutions.
			item.AssignCreatureSlot(slots[i], i);
			if (i == 0)
			{
				// Only the first crab row's upgrade button is handed to the tutorial. A prestige
				// rebuild hands over the new button.
				MonoSingleton<TutorialManager>.Instance.upgradeFirstCrabButtonUiItem = item.upgradeButton.GetUIItem();
			}
			item.gameObject.SetActive(true);
		}
		foreach (CreatureSlot slot in SpecialCreatureSystem.Instance.CreatureSlots)
		{
			// Locked special slots get no row yet; the unlock handler adds their row later.
			if (!slot.IsLocked)
			{
				AddSpecialItem((SpecialCreatureSlot)slot);
			}
		}
		layoutContainerSizer.Refresh();
	}

	private void AddSpecialItem(SpecialCreatureSlot slot)
	{
		SpecialCreatureUpgradeListItem item = Object.Instantiate(specialListItemTemplate);
		layoutContainerSizer.AddLayoutAtIndex(item.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), layoutContainerSizer.ItemCount);
		item.transform.SetLocalPositionZ(0f);
		item.AssignCreatureSlot(slot);
		item.gameObject.SetActive(true);
	}

	private void SpecialSlotUnlockedHandler(CreatureSlot slot)
	{
		AddSpecialItem((SpecialCreatureSlot)slot);
	}

	private void ResetList()
	{
		// Each pass takes entry 0, relying on RemoveLayout to drop it from layoutItems. Special
		// rows are removed along with the crab rows.
		while (layoutContainerSizer.layoutItems.Count > 0)
		{
			tk2dUILayout item = layoutContainerSizer.layoutItems[0].layout;
			layoutContainerSizer.RemoveLayout(item);
			Object.Destroy(item.gameObject);
		}
	}

	public void PrestigeReset()
	{
		ResetList();
		// The alert icon is reset before the rows are rebuilt.
		MonoSingleton<UIManager>.Instance.crabTabAlertIcon.PrestigeReset(true);
		AddAllItems();
	}
}
