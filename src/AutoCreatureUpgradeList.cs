using UnityEngine;

/// <summary>
/// Helper-creature slot list. It shows every slot up to the last unlocked one, plus one more, and
/// reveals later slots as displayed gold allows.
/// </summary>
public class AutoCreatureUpgradeList : MonoBehaviour
{
	public Camera uiCamera;

	public AutoCreatureUpgradeListItem listItemTemplate;

	public tk2dUIScrollableArea scrollableArea;

	public tk2dUILayoutContainerSizer layoutContainerSizer;

	private bool isInit;

	public void Init()
	{
		if (isInit)
		{
			return;
		}
		// Finds the last unlocked slot. With six slots and slots 0–2 unlocked, lastUnlockedIndex is 2 and rows
		// 0–3 are added. With every slot locked, lastUnlockedIndex is -1 and only slot 0 is added.
		int lastUnlockedIndex = AutoCreatureSystem.Instance.CreatureSlots.Length - 1;
		while (lastUnlockedIndex >= 0 && AutoCreatureSystem.Instance.CreatureSlots[lastUnlockedIndex].IsLocked)
		{
			lastUnlockedIndex--;
		}
		for (int i = 0; i <= lastUnlockedIndex + 1; i++)
		{
			// Guards the extra slot when the last slot is already unlocked.
			if (AutoCreatureSystem.Instance.CreatureSlots.HasIndex(i))
			{
				AddItemToList(AutoCreatureSystem.Instance.CreatureSlots[i]);
			}
		}
		CheckItemsVisibilityRequirement();
		Refresh();
		PlayerSystem.Instance.OnDisplayedGoldUpdated += PlayerGoldUpdatedHandler;
		AutoCreatureSystem.Instance.OnGameDataLoaded += GameDataLoadedHandler;
		scrollableArea.VisibleAreaLength = layoutContainerSizer.GetMaxBounds().y - layoutContainerSizer.GetMinBounds().y;
		isInit = true;
	}

	private void OnDestroy()
	{
		PlayerSystem.Instance.OnDisplayedGoldUpdated -= PlayerGoldUpdatedHandler;
		AutoCreatureSystem.Instance.OnGameDataLoaded -= GameDataLoadedHandler;
	}

	private void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		layoutContainerSizer.Refresh();
		ToggleItemsByVisibility();
	}

	private void AddItemToList(CreatureSlot slot)
	{
		AutoCreatureUpgradeListItem autoCreatureUpgradeListItem = Object.Instantiate(listItemTemplate);
		// Rows are appended, so each row's container position equals its slot index.
		// CheckItemsVisibilityRequirement relies on this.
		scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(autoCreatureUpgradeListItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), scrollableArea.ContentLayoutContainer.ItemCount);
		autoCreatureUpgradeListItem.transform.SetLocalPositionZ(0f);
		autoCreatureUpgradeListItem.parentList = this;
		autoCreatureUpgradeListItem.AssignCreatureSlot((AutoCreatureSlot)slot);
		autoCreatureUpgradeListItem.gameObject.SetActive(true);
		Refresh();
	}

	private void PlayerGoldUpdatedHandler()
	{
		CheckItemsVisibilityRequirement();
	}

	private void CheckItemsVisibilityRequirement()
	{
		// Starting after the last shown row, this adds slot i once the previous slot's upgrade
		// cost is within displayed gold. Slot 0 always qualifies. It stops at the first
		// unaffordable slot, so slots appear in order. Rows are never removed when gold drops.
		for (int i = scrollableArea.ContentLayoutContainer.ItemCount; i < AutoCreatureSystem.Instance.CreatureSlots.Length && (i == 0 || FormulaCalculations.CalculateAutoCreatureUpgradeCost(AutoCreatureSystem.Instance.CreatureSlots[i - 1], 0) <= PlayerSystem.Instance.DisplayedGold); i++)
		{
			AddItemToList(AutoCreatureSystem.Instance.CreatureSlots[i]);
		}
	}

	private void ResetList() {
        while (scrollableArea.ContentLayoutContainer.layoutItems.Count > 0) {
            tk2dUILayout item = scrollableArea.ContentLayoutContainer.layoutItems[0].layout;
            scrollableArea.ContentLayoutContainer.RemoveLayout(item);
            UnityEngine.Object.Destroy(item.gameObject);
        }
    }

    public void PrestigeReset() {
        ResetList();
        // After clearing, ItemCount is 0, so slot 0 is shown again, plus whatever the current gold
        // reveals.
        MonoSingleton<UIManager>.Instance.queenTabAlertIcon.PrestigeReset(true);
        CheckItemsVisibilityRequirement();
    }

	private void ScrollableAreaScrolled(tk2dUIScrollableArea scrollableArea)
	{
	}

	private void ToggleItemsByVisibility()
	{
	}

	private void GameDataLoadedHandler()
	{
		// Events that arrive before Init finishes are ignored.
		if (isInit)
		{
			CheckItemsVisibilityRequirement();
		}
	}
}
