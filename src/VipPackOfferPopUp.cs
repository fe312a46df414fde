/*
 * Offers the VIP subscription (VIP_PACK_OFFER, and VIP_PACK_OFFER_PROMO while its promotion runs).
 * The buy button asks the store for the subscription; once paid, the offer and its side button
 * go, the promotion is completed and the first day's reward can be claimed.
 */
using UnityEngine;

public class VipPackOfferPopUp : PopUp {
	public tk2dTextMesh nameText;
	public tk2dTextMesh descriptionText;
	public IAPSpriteButton buyButton;

	public override bool Init() {
		if (base.Init()) {
			this.buyButton.AssignShopItem(MonoSingleton<ShopManager>.Instance.VipPackShopItem);
			this.buyButton.OnClick += BuyButtonClickHandler;
			return true;
		}
		return false;
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();
		SubscriptionShopItem vipPackItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
		this.nameText.SetText(vipPackItem.Name);
		// {0} is the pack's price, {1} the price of what it is worth, as in the shop row.
		this.descriptionText.SetText(string.Format(vipPackItem.Description, vipPackItem.FormattedPrice, MonoSingleton<ShopManager>.Instance.VipPackOriginalValueItem.FormattedPrice));
	}

	private void BuyButtonClickHandler() {
		SubscriptionShopItem vipPackItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
		MonoSingleton<ShopManager>.Instance.RequestItemPurchase(vipPackItem, MonoSingleton<CloudSaveManager>.Instance.UserId, receiptValidationData => {
			this.HidePopUp();
			MonoSingleton<TutorialManager>.Instance.RemoveVipSubscriptionTutorial();
			MonoSingleton<UIManager>.Instance.HideVipSubscriptionOfferButton(true);
			PromotionManager.Promotion promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId(vipPackItem.identifier);
			if (promotion != null) {
				MonoSingleton<PromotionManager>.Instance.CompletePromotion(promotion);
			}
			AnalyticsManager.SendBusinessEvent(vipPackItem, receiptValidationData, "VipPack", "Subscription");
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.VIP_PACK_CLAIM);
		});
	}
}
