using System;
using UnityEngine;

/// <summary>
/// Chest IAP item.
/// </summary>
public class ChestIAPItem : MonoBehaviour
{
	public tk2dTextMesh nameText;
	public tk2dBaseSprite thumbnailSprite;
	public IAPSpriteButton buyButton;

	protected ShopItem currentShopItem;

	public event Action<ChestIAPItem, ShopItem> OnChestPurchased;

	/// <summary>
	/// Call once. Each call adds another click subscription, so a second call would request the
	/// purchase twice per click.
	/// </summary>
	public virtual void Init()
	{
		buyButton.OnClick += BuyButtonClickHandler;
	}

	protected virtual void BuyButtonClickHandler()
	{
		// Everything in this callback runs when the shop manager invokes it, not on click. The
		// order is: listeners, sound, analytics for IAP items only, then a save.
		MonoSingleton<ShopManager>.Instance.RequestItemPurchase(currentShopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
			{
				TriggerChestPurchased();

				MonoSingleton<AudioManager>.Instance.PlaySoundEffect (Audio.BUY_GEM);
				if(currentShopItem.isIAP)
				{
					AnalyticsManager.SendBusinessEvent(currentShopItem, receiptValidationData, "ChestPopUp", "Chests");
				}
				MonoSingleton<GameManager>.Instance.SaveGame(true);
			});
	}

	protected void TriggerChestPurchased()
	{
		if(OnChestPurchased != null)
		{
			OnChestPurchased(this, currentShopItem);
		}
	}

	public void AssignShopItem(ShopItem shopItem)
	{
		// Unsubscribes from the previous item so that only the current item refreshes this
		// display.
		if(currentShopItem != null)
		{
			currentShopItem.OnUpdated -= ShopItemUpdatedHandler;
		}

		// shopItem must not be null, because it is subscribed to straight away.
		currentShopItem = shopItem;
		currentShopItem.OnUpdated += ShopItemUpdatedHandler;

		buyButton.AssignShopItem (currentShopItem);
		UpdateDisplayInfo();
	}

	private void ShopItemUpdatedHandler()
	{
		UpdateDisplayInfo();
	}

	/// <summary>
	/// Does nothing until a shop item has been assigned.
	/// </summary>
	public virtual void UpdateDisplayInfo()
	{
		if(currentShopItem != null)
		{
			UpdateNameText ();
			UpdateThumbnailSprite ();
		}
	}

	public virtual void UpdateNameText()
	{
		nameText.SetLanguageFormatText("ui_textformat_chest", "Game", currentShopItem.quantity);
	}

	public virtual void UpdateThumbnailSprite()
	{
		thumbnailSprite.SetSprite (currentShopItem.spriteName);
	}
}
