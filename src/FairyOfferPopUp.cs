/*
 * Option pop-up that sells a fairy offer. SetFairyOffer must be called before showing.
 * PrepareBeforeShowPopUp then fills in the title, description, icon, price and an optional
 * related-item price from the fairy and shop managers. When a confirm button exists, buying takes
 * two steps: yes hides itself and reveals confirm, and the confirm click buys. Without a confirm
 * button, yes buys directly. While the pop-up is shown, the gem counter follows the player's
 * displayed gems through an event that ShowPopUp subscribes and HidePopUp removes.
 */
using UnityEngine;
public class FairyOfferPopUp : OptionPopUp {

	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dBaseSprite iconSprite;
	public tk2dBaseSprite iconSpriteTop;
	public tk2dTextMesh costText;
	public tk2dTextMesh extraText;
	public IconText currentGemsText;
	public SpriteButton confirmButton;
	public tk2dTextMesh confirmButtonCostText;

	protected Fairy.Offer currentFairyOffer;

	public void SetFairyOffer(Fairy.Offer offer) {
		this.currentFairyOffer = offer;

	}

	public override bool Init() {
		if (base.Init()) {
			if (this.confirmButton != null) {
				this.confirmButton.OnClick += ConfirmButtonClickHandler;
			}
			return true;
		}		else {
			return false;
		}
	}

	private void ConfirmButtonClickHandler() {
		MonoSingleton<FairyManager>.Instance.BuyFairyOffer(this.currentFairyOffer);
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();
		this.titleText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyOfferTitle(this.currentFairyOffer));
		this.descriptionText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyOfferDescription(this.currentFairyOffer));
		FairyOfferData offerData = MonoSingleton<FairyManager>.Instance.GetFairyOfferData(this.currentFairyOffer);
		ShopItem shopItem = MonoSingleton<ShopManager>.Instance.FindItem(offerData.shopItemIdentifier);
		// If the shop has no such item, the price texts and buttons keep whatever state they had
		// from the last showing.
		if (shopItem != null) {
			this.costText.SetText(shopItem.FormattedPrice);
			if (this.confirmButtonCostText != null) {
				this.confirmButtonCostText.SetText(shopItem.FormattedPrice);
			}
			if (this.confirmButton != null) {
				// Each showing starts at the first step, with confirm hidden and yes visible.
				this.confirmButton.gameObject.SetActive(false);
			}
			yesButton.gameObject.SetActive(true);
		}
		this.iconSprite.SetSprite(offerData.iconSprite);
		// extraText shows a related item's price only when the offer names one and the shop finds
		// it.
		if (this.extraText != null && ! string.IsNullOrEmpty(offerData.relatedShopItemIdentifier)) {
			ShopItem relatedShopItem = MonoSingleton<ShopManager>.Instance.FindItem(offerData.relatedShopItemIdentifier);
			if (relatedShopItem != null) {
				this.extraText.SetText(relatedShopItem.FormattedPrice);
			}
		}
		this.UpdateCurrentGems();
	}

	protected override void YesButtonClickHandler() {
		base.YesButtonClickHandler();
		if (this.confirmButton != null) {
			this.confirmButton.gameObject.SetActive(true);
			this.yesButton.gameObject.SetActive(false);
		}
		else {
			MonoSingleton<FairyManager>.Instance.BuyFairyOffer(currentFairyOffer);
		}
	}

	public override void ShowPopUp(bool isSilent = false) {
		base.ShowPopUp(isSilent);
		if (this.currentGemsText != null) {
			PlayerSystem.Instance.OnDisplayedGemsUpdated += UpdateCurrentGems;
		}
	}

	public override void HidePopUp(bool isSilent = false) {
		base.HidePopUp(isSilent);
		// Removing the handler on hide pairs with the subscription in ShowPopUp, so gem changes
		// stop updating a hidden pop-up.
		if (this.currentGemsText != null) {
			PlayerSystem.Instance.OnDisplayedGemsUpdated -= UpdateCurrentGems;
		}
	}

	private void UpdateCurrentGems() {
		if (this.currentGemsText != null) {
			this.currentGemsText.SetText(PlayerSystem.Instance.DisplayedGems.ToString(), false, false);
		}
	}
}
