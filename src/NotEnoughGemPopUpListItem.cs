/*
 * One slot of the low-gems dialog that shows a shop item and buys it. AssignShopItem stores the
 * item, subscribes to its OnUpdated event and fills the texts, price and thumbnail through
 * UpdateDisplayInfo. UpdateDisplayInfo runs again whenever the item reports a change. The buy
 * button asks the shop to purchase the stored item. On success, the callback sums the gems in the
 * item, plays the gem effect and sound, and sends a business event for IAP items. It then hides
 * the dialog and raises OnItemPurchased.
 */
using UnityEngine;
using System;
using tk2dRuntime.TileMap;

public class NotEnoughGemPopUpListItem : MonoBehaviour
{
	#region Data ID references
	#endregion
	
	#region Public variables
    /// <summary>
    /// Raised after a completed purchase, once the dialog has been asked to hide.
    /// </summary>
    public event System.Action OnItemPurchased;

	public tk2dTextMesh nameText;
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh quantityText;
    public tk2dBaseSprite thumbnailSprite;
    public BuyButton buyButton;
	#endregion
	
	#region Protected variables
	#endregion
	
	#region Private variables
	/// <summary>
	/// Null until the first AssignShopItem, and UpdateDisplayInfo does nothing while it is null.
	/// </summary>
	private ShopItem currentShopItem;
	#endregion
	
	#region Public methods
	#endregion
	
	#region Protected methods
	#endregion
	
	#region Private methods
	#endregion
	
	#region Event handlers
	void Awake()
	{
        // Wired once in Awake. The handler reads currentShopItem at click time, so it always buys
        // the item assigned last.
        buyButton.OnClickUIItem += BuyButtonClickHandler;
	}
	
	private void BuyButtonClickHandler (tk2dUIItem uiItem)
	{
        // This callback runs only for a completed purchase. It reads currentShopItem again at that
        // point.
        ShopManager.Instance.RequestItemPurchase(currentShopItem, CloudSaveManager.Instance.UserId, (string[] receiptValidationData) =>
        {
            // When user actually purchase gem from this UI
            ShopItem.ItemData[] itemDatas = currentShopItem.GetItemData();
            int gemsBought = 0;
            // Only Gems entries are counted, so a bundle with other item types adds just its gem
            // part.
            for (int i = 0; i < itemDatas.Length; i++)
            {
                if (itemDatas[i].itemType == ShopItem.ItemType.Gems)
                {
                    gemsBought += (int)itemDatas[i].quantity;
                }
            }
            if(gemsBought > 0)
            {
                // The number of effect pieces grows with the amount, from 10 at 0 gems to 50 at
                // 12000, and Lerp clamps above that. For example, 3000 gems gives floor(10 + 40 ×
                // 0.25) = 20.
                UIManager.Instance.ShowReceiveGemEffect(gemsBought, Mathf.FloorToInt(Mathf.Lerp(10f , 50f, gemsBought / 12000f)));
                AudioManager.Instance.PlaySoundEffect(Audio.BUY_GEM);
            }
            if (currentShopItem.isIAP)
            {
                AnalyticsManager.SendBusinessEvent(currentShopItem, receiptValidationData, "NotEnoughPearlPopUp", "Pearls");
            }
            PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.NOT_ENOUGH_GEM);

            if(OnItemPurchased != null)
            {
                OnItemPurchased();
            }

            return;
        });
	}
	#endregion

	public void AssignShopItem(ShopItem shopItem)
	{
        currentShopItem = shopItem;
        // Keeps the slot current when the item raises OnUpdated. The handler refreshes from
        // currentShopItem, not from whichever item raised the event.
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
            // The item's Name goes into the description field and its Description into the
            // quantity field. The name field is set separately by the dialog with the slot's
            // label.
            UpdateDescriptionText(currentShopItem.Name);
            UpdateQuantityText(currentShopItem.Description);
            UpdateBuyButton(currentShopItem);
            UpdateThumbnailSprite(currentShopItem.spriteName);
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

    public void UpdateQuantityText(string quantity)
    {
        quantityText.SetText(quantity);
    }

    public void UpdateThumbnailSprite(tk2dSpriteData spriteData)
    {
        thumbnailSprite.SetSprite(spriteData);
    }

    public void UpdateThumbnailSprite(string spriteName)
    {
        thumbnailSprite.SetSprite(spriteName);
    }

    public void UpdateBuyButton(ShopItem shopItem)
    {
        buyButton.UpdateCostText(shopItem.FormattedPrice);
    }
}
