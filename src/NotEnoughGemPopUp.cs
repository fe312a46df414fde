/*
 * Suggests gem packs when the player lacks gems. Init runs once, guarded by isInit, and picks the
 * best-value pack (most gems per unit of price) and a fixed most-popular pack. The caller passes
 * the gem cost to UpdateListItems, which runs Init if needed. It then finds the smallest pack that
 * covers the shortfall and puts it in the first slot. The second slot gets whichever remembered
 * pack differs from it.
 */
using UnityEngine;
using System;
using tk2dRuntime.TileMap;

public class NotEnoughGemPopUp : PopUp
{
	#region Data ID references
	#endregion
	
	#region Public variables
	public NotEnoughGemPopUpListItem[] items;
	#endregion
	
	#region Protected variables
	#endregion
	
	#region Private variables
	private GemShopItem bestValueItem;
	private GemShopItem mostPopularItem;
	#endregion
	
	#region Public methods
	#endregion
	
	#region Protected methods
	#endregion
	
	#region Private methods
	#endregion
	
	#region Event handlers
	public override bool Init()
	{
		if (!isInit && base.Init())
		{
            int bestValueItemGemQuantity, itemGemQuantity;
			bestValueItem = ShopManager.Instance.GemItems[0];
			bestValueItemGemQuantity = (int)ShopManager.Instance.GemItems[0].quantity;
            // Price is floored at 1 so a zero price cannot divide by zero. For example, 500 gems
            // at 4.99 gives about 100.2 gems per unit, and 100 gems at price 0 gives 100.
            double maxValue = bestValueItemGemQuantity / Math.Max(ShopManager.Instance.GemItems[0].Price, 1d);
			for (int i = 1; i < ShopManager.Instance.GemItems.Count; i++)
			{
				itemGemQuantity = (int)ShopManager.Instance.GemItems[i].quantity;
                double value = itemGemQuantity / Math.Max(ShopManager.Instance.GemItems[i].Price, 1d);
				// The comparison is strictly greater-than, so the earliest item wins a tie.
				if (value > maxValue)
				{
					bestValueItem = ShopManager.Instance.GemItems[i];
                    maxValue = value;
				}
			}
            // The list is indexed directly, so the shop must hold at least three gem items.
            mostPopularItem = ShopManager.Instance.GemItems[2];

            items[1].AssignShopItem(mostPopularItem);
            items[1].UpdateNameText(Language.Get("ui_popup_notenoughgems_bestvalue"));

			return true;
		}
		
		return false;
	}

    public void UpdateListItems(int gemsNeeded)
    {
        if (!isInit)
        {
            Init();
        }

        // The shortfall is measured against the displayed gem count. For example, needing 350 with
        // 120 shown gives 230.
        int extraGemsNeeded = gemsNeeded - PlayerSystem.Instance.DisplayedGems;
        GemShopItem justEnoughShopItem = null;
        int smallestGemQuantity = int.MaxValue;
        int itemGemQuantity;
        for (int i = 0; i < ShopManager.Instance.GemItems.Count; i++)
        {
            itemGemQuantity = (int)ShopManager.Instance.GemItems[i].quantity;
            // The pack must hold strictly more than the shortfall. With 230 needed, packs of 100,
            // 250 and 500 pick 250, and a pack of exactly 230 would be passed over.
            if (itemGemQuantity > extraGemsNeeded && itemGemQuantity < smallestGemQuantity)
            {
                justEnoughShopItem = ShopManager.Instance.GemItems[i];
                smallestGemQuantity = itemGemQuantity;
            }
        }

        // Reached when no pack exceeds the shortfall or the list is empty, so the slot falls back
        // to the best-value pack.
        if (justEnoughShopItem == null)
        {
            justEnoughShopItem = bestValueItem;
        }

        items[0].AssignShopItem(justEnoughShopItem);
        items[0].UpdateNameText(Language.Get("ui_popup_notenoughgems_justenough"));

        // Keeps the same pack from appearing in both slots.
        if (justEnoughShopItem == mostPopularItem)
        {
            items[1].AssignShopItem(bestValueItem);
            items[1].UpdateNameText(Language.Get("ui_popup_notenoughgems_mostpopular"));
        }
        else
        {
            items[1].AssignShopItem(mostPopularItem);
            items[1].UpdateNameText(Language.Get("ui_popup_notenoughgems_bestvalue"));
        }
    }

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
	}
	#endregion
}
