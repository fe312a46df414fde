/*
 * Sells one fixed bundle product, found by its product identifier in the shop manager. Init binds
 * the buy button to that item. After a purchase, the callback hides the pop-up and its offer
 * button, completes any matching promotion, and plays a reward effect with the bundle's first
 * quantity and the newly acquired crystals. It then sends an analytics event and saves. Before
 * each showing, the first bundled quantity is formatted into the amount text.
 */
using System.Collections.Generic;
using UnityEngine;
public class GarnetGemsPackOfferPopUp : PopUp {
	public IAPSpriteButton buyButton;
	public tk2dTextMesh pearlsAmountText;
	public tk2dTextMesh gemsAmountText;

	public override bool Init() {
		if (base.Init()) {
			ShopItem shopItem = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.bundle.garnetgemspack");
			this.buyButton.AssignShopItem(shopItem);
			this.buyButton.OnClick += BuyButtonClickHandler;
			return true;
		}
		return false;
	}

	private void BuyButtonClickHandler() {
		BundleShopItem garnetGemsPackItem = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.bundle.garnetgemspack") as BundleShopItem;
		// The callback receives the purchase's receipt validation data, which is passed on to the
		// analytics event.
		MonoSingleton<ShopManager>.Instance.RequestItemPurchase(garnetGemsPackItem, MonoSingleton<CloudSaveManager>.Instance.UserId, receiptValidationData => {
			this.HidePopUp();
			MonoSingleton<UIManager>.Instance.HideGarnetGemsPackOfferButton(true);
			PromotionManager.Promotion promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId("com.evmevan.crabwar.bundle.garnetgemspack");
			if (promotion != null) {
				MonoSingleton<PromotionManager>.Instance.CompletePromotion(promotion);
			}
			// The crystals are read before the reset, so the effect shows the ones from this
			// purchase and they are not shown again later.
			List<CrystalData> crystals = MonoSingleton<CrystalManager>.Instance.GetNewAcquiredCrystals();
			MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();
			MonoSingleton<UIManager>.Instance.ShowReceiveTournamentRewardEffect(garnetGemsPackItem.bundledItemQuantity[0], 25, crystals, 0, 0);
			AnalyticsManager.SendBusinessEvent(garnetGemsPackItem, receiptValidationData, "LimitedOffer", "GarnetGemsPack");
			// Saving comes last, after the promotion and crystal state have been updated.
			MonoSingleton<GameManager>.Instance.SaveGame(true);
		});
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();
		BundleShopItem bundleItem = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.bundle.garnetgemspack") as BundleShopItem;
		this.pearlsAmountText.SetText(string.Format(Language.Get("ui_textformat_gem", "Game"), bundleItem.bundledItemQuantity[0]));
		this.gemsAmountText.SetText(Language.Get("garnetgempack_itemdesc1", "Shop"));
	}
}
