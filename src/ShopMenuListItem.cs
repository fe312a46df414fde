using System;
using UnityEngine;

/// <summary>
/// One shop row. Both buy buttons share one click handler, and UpdateDisplayInfo shows only the one
/// that matches isIAP.
/// </summary>
public class ShopMenuListItem : MonoBehaviour
{
	public ShopMenuList parentList;

	public tk2dUILayout uiLayout;

	public tk2dTextMesh nameText;

	public tk2dTextMesh descriptionText;

	public tk2dBaseSprite thumbnailSprite;

	public BuyButton buyWithGemButton;

	public BuyButton buyWithRealMoneyButton;

	public bool allowFreeItem;

	private ShopItem currentShopItem;

	private void Awake()
	{
		buyWithGemButton.OnClickUIItem += BuyButtonClickHandler;
		buyWithRealMoneyButton.OnClickUIItem += BuyButtonClickHandler;
	}

	private void OnEnable()
	{
		// Refreshes price and enabled state once a second, first after 0.01 s, so the row follows
		// currency changes while visible. OnDisable cancels it.
		InvokeRepeating("UpdateStatInfo", 0.01f, 1f);
	}

	private void OnDisable()
	{
		CancelInvoke("UpdateStatInfo");
	}

	private void BuyButtonClickHandler(tk2dUIItem uiItem)
	{
		// The purchase goes ahead only if enabledDelegate (when set) allows it. Gem and gold items
		// also need enough displayed balance, and a zero price needs allowFreeItem. Any other
		// currency passes on the delegate alone.
		bool flag = true;
		if (currentShopItem.enabledDelegate != null)
		{
			flag = currentShopItem.enabledDelegate();
		}
		if (flag)
		{
			if (currentShopItem.currency == ShopItem.CurrencyType.Gem)
			{
				if (currentShopItem.Price == 0.0)
				{
					if (!allowFreeItem)
					{
						flag = false;
					}
					else
					{
						flag = true;
					}
				}
				else if (currentShopItem.Price <= PlayerSystem.Instance.DisplayedGems)
				{
					flag = true;
				}
				else
				{
					flag = false;
					// Convert.ToInt32 rounds to the nearest whole number, with halves going to
					// even. Only a gem shortfall shows a popup; a gold shortfall just does
					// nothing.
					MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(Convert.ToInt32(currentShopItem.Price));
				}
			}
			else if (currentShopItem.currency == ShopItem.CurrencyType.Gold)
			{
				if (currentShopItem.Price == 0.0)
				{
					if (!allowFreeItem)
					{
						flag = false;
					}
					else
					{
						flag = true;
					}
				}
				else if ((BigNumber)currentShopItem.Price <= PlayerSystem.Instance.DisplayedGold)
				{
					flag = true;
				}
				else
				{
					flag = false;
				}
			}
		}
		if (flag)
		{
			// The callback totals the gems across all item data. Only IAP items send a business
			// event.
			MonoSingleton<ShopManager>.Instance.RequestItemPurchase(currentShopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, delegate(string[] receiptValidationData)
			{
				ShopItem.ItemData[] itemData = currentShopItem.GetItemData();
				int num = 0;
				for (int i = 0; i < itemData.Length; i++)
				{
					if (itemData[i].itemType == ShopItem.ItemType.Gems)
					{
						num += (int)itemData[i].quantity;
					}
				}
				if (num > 0)
				{
					// The effect count scales with gems and Lerp clamps it. For 3000 gems, t =
					// 0.25, so 10 + 0.25 * 40 = 20. At 12000 gems or more it is 50.
					MonoSingleton<UIManager>.Instance.ShowReceiveGemEffect(num, Mathf.FloorToInt(Mathf.Lerp(10f, 50f, (float)num / 12000f)));
					MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUY_GEM);
				}
				if (currentShopItem.isIAP)
				{
					AnalyticsManager.SendBusinessEvent(currentShopItem, receiptValidationData, "ShopTab", "Pearls");
				}
			});
		}
		// Runs whether or not a purchase was requested, so the buttons reflect the new state at
		// once.
		UpdateStatInfo();
	}

	public void AssignShopItem(ShopItem shopItem)
	{
		// Detach from the previous item so its updates no longer redraw this row.
		if (currentShopItem != null)
		{
			currentShopItem.OnUpdated -= ShopItemUpdatedHandler;
		}
		currentShopItem = shopItem;
		currentShopItem.OnUpdated += ShopItemUpdatedHandler;
		UpdateDisplayInfo();
	}

	private void ShopItemUpdatedHandler()
	{
		UpdateDisplayInfo();
	}

	public void UpdateDisplayInfo()
	{
		if (currentShopItem != null)
		{
			UpdateNameText(currentShopItem.Name);
			UpdateDescriptionText(currentShopItem.Description);
			UpdateBuyButton(currentShopItem);
			UpdateThumbnailSprite(currentShopItem.spriteName);
			if (currentShopItem.isIAP)
			{
				if (buyWithGemButton != null)
				{
					buyWithGemButton.gameObject.SetActive(false);
				}
				if (buyWithRealMoneyButton != null)
				{
					buyWithRealMoneyButton.gameObject.SetActive(true);
				}
			}
			else
			{
				if (buyWithGemButton != null)
				{
					buyWithGemButton.gameObject.SetActive(true);
				}
				if (buyWithRealMoneyButton != null)
				{
					buyWithRealMoneyButton.gameObject.SetActive(false);
				}
			}
		}
	}

	public void UpdateStatInfo()
	{
		if (currentShopItem != null)
		{
			UpdateDescriptionText(currentShopItem.Description);
			UpdateBuyButton(currentShopItem);
		}
	}

	public void UpdateNameText(string name)
	{
		nameText.SetText(name);
	}

	public void UpdateDescriptionText(string description)
	{
		descriptionText.SetText(description);
	}

	public void UpdateThumbnailSprite(tk2dSpriteData spriteData)
	{
		thumbnailSprite.SetSprite(spriteData);
	}

	public void UpdateThumbnailSprite(string spriteName)
	{
		thumbnailSprite.SetSprite(spriteName);
	}

	/// <summary>
	/// The cost text is the formatted price if positive, else the special text, else 0.
	/// Affordability is not checked here, so an unaffordable button stays clickable and the click
	/// handler decides.
	/// </summary>
	public void UpdateBuyButton(ShopItem shopItem)
	{
		if (shopItem.Price > 0.0)
		{
			buyWithGemButton.UpdateCostText(shopItem.FormattedPrice);
			buyWithRealMoneyButton.UpdateCostText(shopItem.FormattedPrice);
		}
		else if (!string.IsNullOrEmpty(shopItem.SpecialPriceText))
		{
			buyWithGemButton.UpdateZeroCostText(shopItem.SpecialPriceText);
			buyWithRealMoneyButton.UpdateZeroCostText(shopItem.SpecialPriceText);
		}
		else
		{
			buyWithGemButton.UpdateCostText(0);
			buyWithRealMoneyButton.UpdateCostText(0);
		}
		bool flag = true;
		if (shopItem.enabledDelegate != null)
		{
			flag = shopItem.enabledDelegate();
		}
		if (flag && shopItem.currency == ShopItem.CurrencyType.Gem)
		{
			if (shopItem.Price == 0.0 && !allowFreeItem)
			{
				flag = false;
			}
			else
			{
				flag = true;
			}
		}
		buyWithGemButton.IsEnabled = flag;
		buyWithRealMoneyButton.IsEnabled = flag;
	}
}
