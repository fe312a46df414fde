using UnityEngine;

public class VipPackListItem: MonoBehaviour
{
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
	public SpriteButton actionButton;
	public tk2dTextMesh buttonText;

    private void Awake()
	{
		// Subscribed once in Awake. The button switches between claiming and buying based on
		// IsActive at click time.
		this.actionButton.OnClick += ActionButtonClickHandler;
    }

    private void ActionButtonClickHandler()
	{
        // Nothing happens when there is no VIP pack item.
        if (MonoSingleton<ShopManager>.Instance.VipPackShopItem != null)
        {
            if (MonoSingleton<ShopManager>.Instance.VipPackShopItem.IsActive)
            {
                MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.VIP_PACK_CLAIM, false);
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowVipSubscriptionOfferPopUp();
            }
        }
    }

	private void OnEnable()
	{
		// Text is refreshed only when the item is enabled, so a change while it stays visible is
		// not shown.
		UpdateDisplayInfo();
	}

	private void UpdateDisplayInfo()
	{
        if (MonoSingleton<ShopManager>.Instance.VipPackShopItem != null)
        {
            nameText.SetText(MonoSingleton<ShopManager>.Instance.VipPackShopItem.Name);
            // Description format: {0} is the pack price, {1} is the price of the original value
            // item.
            descriptionText.SetText(string.Format(MonoSingleton<ShopManager>.Instance.VipPackShopItem.Description, MonoSingleton<ShopManager>.Instance.VipPackShopItem.FormattedPrice, MonoSingleton<ShopManager>.Instance.VipPackOriginalValueItem.FormattedPrice));

            if (MonoSingleton<ShopManager>.Instance.VipPackShopItem.IsActive)
            {
                buttonText.SetText(Language.Get("ui_text_collectreward", "Game"));
            }
            else
            {
                buttonText.SetText(Language.Get("ui_text_buy", "Game"));
            }
        }
	}
}
