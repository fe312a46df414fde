/*
 * A toggle button that shows the price of an assigned shop item. It re-renders the price each time
 * the item raises OnUpdated, and shows a placeholder while the item is not initialised.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPSpriteButton : ToggleSpriteButton
{
    public tk2dTextMesh priceText;

    public GameObject priceObject;
    public GameObject noPriceObject;

    ShopItem currentShopItem;

    public void AssignShopItem(ShopItem shopItem)
    {
        // The handler is detached from the previous item first, so updates from that item no
        // longer redraw this button.
        if (currentShopItem != null)
        {
            currentShopItem.OnUpdated -= ShopItemUpdatedHandler;
        }
        currentShopItem = shopItem;
        currentShopItem.OnUpdated += ShopItemUpdatedHandler;

        UpdateDisplayInfo();
    }

    public void UpdateDisplayInfo()
    {
        if (currentShopItem != null)
        {
            // Until the item is initialised there is no formatted price. The placeholder stays
            // until OnUpdated fires and IsInit is true.
            if (currentShopItem.IsInit)
            {
                priceObject.SetActiveWithCheck(true);
                noPriceObject.SetActiveWithCheck(false);
                priceText.SetText(currentShopItem.FormattedPrice);
            }
            else
            {
                priceObject.SetActiveWithCheck(false);
                noPriceObject.SetActiveWithCheck(true);
            }
        }
    }

    void ShopItemUpdatedHandler()
    {
        UpdateDisplayInfo();
    }
}
