/*
 * A limited-time bundle offer with a countdown. Init and the buy handler look up the same bundle
 * item by product ID. A completed purchase hides the pop-up and its offer button, completes the
 * promotion, shows the gained currency and new crystals, sends a business event and saves the
 * game. PrepareBeforeShowPopUp fills in the bundle amounts and reads the remaining time. Update
 * then counts that time down every frame until it reaches zero or server time is not synced. At
 * that point it switches the label to the last-chance text and stops.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;

public class PearlValuePackOfferPopUp : PopUp
{
	#region Data ID references
	#endregion
	
	#region Public variables
	public tk2dTextMesh timeText;
	public tk2dTextMesh timeLabel;
	public IAPSpriteButton buyButton;
	public tk2dTextMesh pearlsAmountText;
	public tk2dTextMesh gemsAmountText;
	#endregion
	
	#region Protected variables
	#endregion
	
	#region Private variables
	/// <summary>
	/// Seconds left in the offer. It is read once per show and then counted down locally by
	/// Time.deltaTime, and it is zero when server time is not synced.
	/// </summary>
	private float timeRemaining;
	/// <summary>
	/// Update clears this once the countdown ends, and each show sets it again.
	/// </summary>
	private bool isUpdating = true;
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
        if (base.Init())
        {
			ShopItem shopItem = ShopManager.Instance.FindItem("com.evmevan.crabwar.bundle.pearlvaluepack");
			buyButton.AssignShopItem(shopItem);
            buyButton.OnClick += BuyButtonClickHandler;
            return true;
        }

        return false;
	}

	private void BuyButtonClickHandler()
	{
		BundleShopItem shopItem = ShopManager.Instance.FindItem("com.evmevan.crabwar.bundle.pearlvaluepack") as BundleShopItem;
        ShopManager.Instance.RequestItemPurchase(shopItem, CloudSaveManager.Instance.UserId, (string[] receiptValidationData) =>
        {
            HidePopUp();
			UIManager.Instance.HidePearlValuePackOfferButton(true);
			PromotionManager.Instance.CompletePromotion("PEARLOFFERPACK");
            // Show item obtained pop up
            List<CrystalData> newCrystalList = CrystalManager.Instance.GetNewAcquiredCrystals();
            CrystalManager.Instance.ResetNewAcquiredCrystals();
            // Uses index 0 of bundledItemQuantity, the same entry shown in the first amount text.
            UIManager.Instance.ShowReceiveTournamentRewardEffect(shopItem.bundledItemQuantity[0], 25, newCrystalList);
            AnalyticsManager.SendBusinessEvent(shopItem, receiptValidationData, "LimitedOffer", "PearlValuePack");
            GameManager.Instance.SaveGame();
        });
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();

		BundleShopItem shopItem = ShopManager.Instance.FindItem("com.evmevan.crabwar.bundle.pearlvaluepack") as BundleShopItem;
		// Index 0 fills pearlsAmountText through the gem format and index 1 fills gemsAmountText
		// through the crystal format, so the bundle must hold at least two quantities.
		pearlsAmountText.SetText(string.Format(Language.Get("ui_textformat_gem"), shopItem.bundledItemQuantity[0]));
		gemsAmountText.SetText(string.Format(Language.Get("ui_textformat_crystal"), shopItem.bundledItemQuantity[1]));

		if (TimeManager.Instance.IsServerTimeSync)
		{
			// For an active promotion, the expiry is set and the menu button is refreshed before
			// the remaining time is read, so the value read reflects that expiry.
			if (PromotionManager.Instance.IsPromotionActive("PEARLOFFERPACK"))
			{
				PromotionManager.Instance.SetPearlOfferPackPromotionExpireDate();
				UIManager.Instance.pearlValuePackOfferButton.CheckRemainingTime();
			}
			timeRemaining = PromotionManager.Instance.GetPromotionRemainingTime("PEARLOFFERPACK");
		}
		else
		{
			timeRemaining = 0f;
		}
		UpdateRemainingTimeLabel();
		UpdateRemainingTimeText();

		isUpdating = true;
	}

	void Update()
	{
		if (isUpdating)
		{
			UpdateRemainingTimeText();
			// The text is refreshed before this check, so the last frame shows 0:00:00 or dashes.
			// After that the label switches and updates stop.
			if (!TimeManager.Instance.IsServerTimeSync || timeRemaining <= 0f)
			{
				UpdateRemainingTimeLabel();
				isUpdating = false;
			}

			// Decremented after the check, so the zero case is seen one frame later. For example,
			// with 0.01 seconds left and a 0.016 step, the next frame shows 0:00:00.
			timeRemaining -= Time.deltaTime;
		}
	}

	private void UpdateRemainingTimeText()
	{
		if (!TimeManager.Instance.IsServerTimeSync)
		{
			timeText.SetText("--:--:--");
		}
		else if (timeRemaining > 0f)
		{
			timeText.SetText(DateTimeEx.SecondsToHourMinutesString(timeRemaining));
		}
		else
		{
			timeText.SetText("0:00:00");
		}
	}

	private void UpdateRemainingTimeLabel()
	{
		// When server time is not synced, the normal expiry label stays. Only a synced countdown
		// that has reached zero shows the last-chance text.
		if (!TimeManager.Instance.IsServerTimeSync)
		{
			timeLabel.SetLanguageText("ui_popup_evmevancraboffer_text_offerexpirein");
		}
		else if (timeRemaining > 0f)
		{
			timeLabel.SetLanguageText("ui_popup_evmevancraboffer_text_offerexpirein");
		}
		else
		{
			timeLabel.SetLanguageText("ui_popup_evmevancraboffer_text_offerlastchance");
		}
	}
	#endregion
}
