using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists up to 20 recent thanks and the exp earned from new ones.
/// </summary>
public class CoopAlliesPopUp : PopUp
{
	/// <summary>
	/// Fixed pool size. Thanks beyond this index are not shown.
	/// </summary>
	private const int MAX_LIST_ITEMS = 20;

	public tk2dTextMesh totalThanksText;

	public tk2dTextMesh lastClaimedText;

	public CoopThanksListItem listItemTemplate;

	public tk2dUIScrollableArea scrollableArea;

	public tk2dUILayoutContainerSizer layoutContainerSizer;

	private List<CoopThanksListItem> listItems = new List<CoopThanksListItem>();

	public override bool Init()
	{
		if (base.Init())
		{
			// Items are created once, hidden and parked under the pop-up until the list needs
			// them.
			for (int i = 0; i < MAX_LIST_ITEMS; i++)
			{
				CoopThanksListItem coopThanksListItem = Object.Instantiate(listItemTemplate);
				coopThanksListItem.gameObject.SetActiveWithCheck(false);
				coopThanksListItem.transform.SetParent(base.transform);
				listItems.Add(coopThanksListItem);
			}
			return true;
		}
		return false;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		totalThanksText.SetLanguageFormatText("ui_popup_coopallies_textformat_totalthanks_colored", "Game", MonoSingleton<CoopManager>.Instance.LastRetrievedThanksTotalAmount, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor, Color.white);
		UpdateList();
		int newThanksAmount = MonoSingleton<CoopManager>.Instance.NewThanksAmount;
		// The exp shown is derived only from the new thanks count.
		int exp = FormulaCalculations.CalculateExpForThanks(newThanksAmount);
		lastClaimedText.SetText(string.Format("{0} {1} {2}", string.Format(Language.Get("ui_textformat_exp_plus_colored"), exp, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), ".", string.Format(Language.Get("ui_textformat_thanks_colored"), newThanksAmount, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode())));
	}

	private void UpdateList()
	{
		for (int i = 0; i < MAX_LIST_ITEMS; i++)
		{
			if (MonoSingleton<CoopManager>.Instance.RecentThanksList.HasIndex(i))
			{
				// Items are appended to the layout once and never removed. Later calls only
				// refresh their contents.
				if (scrollableArea.ContentLayoutContainer.ItemCount <= i)
				{
					scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(listItems[i].uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), scrollableArea.ContentLayoutContainer.ItemCount);
					// The layout can shift z, so it is reset so the item draws level with the
					// list.
					listItems[i].transform.SetLocalPositionZ(0f);
					listItems[i].gameObject.SetActiveWithCheck(true);
				}
				listItems[i].UpdateItem(MonoSingleton<CoopManager>.Instance.RecentThanksList[i]);
			}
		}
		// Remeasured after items are added so scrolling covers every row.
		scrollableArea.ContentLength = scrollableArea.MeasureContentLength();
	}
}
