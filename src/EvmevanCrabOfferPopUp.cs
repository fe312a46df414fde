/*
 * The limited-time offer of the special (Evmevan) crab, shown by its offer button with or without
 * a running promotion. The buy button sells the crab's bundle item. A completed purchase hides the
 * pop-up and its offer button, completes a matching promotion, sends a business event and saves.
 * Each show reads the offer's remaining time, which Update then counts down as the pearl value
 * pack offer does.
 */
using UnityEngine;

public class EvmevanCrabOfferPopUp : PopUp
{
	private const string PRODUCT_ID = "com.evmevan.crabwar.bundle.evmevancrab";

	public tk2dTextMesh timeText;
	public tk2dTextMesh timeLabel;
	public IAPSpriteButton buyButton;

	private float timeRemaining;

	public override bool Init()
	{
		if (base.Init())
		{
			buyButton.AssignShopItem(MonoSingleton<ShopManager>.Instance.FindItem(PRODUCT_ID));
			buyButton.OnClick += BuyButtonClickHandler;
			return true;
		}
		return false;
	}

	private void BuyButtonClickHandler()
	{
		ShopItem shopItem = MonoSingleton<ShopManager>.Instance.FindItem(PRODUCT_ID);
		MonoSingleton<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, receiptValidationData => {
			HidePopUp();
			MonoSingleton<UIManager>.Instance.HideEvmevanCrabOfferButton(true);
			PromotionManager.Promotion promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId(PRODUCT_ID);
			if (promotion != null)
			{
				MonoSingleton<PromotionManager>.Instance.CompletePromotion(promotion);
			}
			AnalyticsManager.SendBusinessEvent(shopItem, receiptValidationData, "LimitedOffer", "EvmevanCrab");
			MonoSingleton<GameManager>.Instance.SaveGame(true);
		});
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		timeRemaining = TimeManager.Instance.IsServerTimeSync ? PlayerSystem.Instance.EvmevanCrabOfferRemainingTime : 0f;
		timeLabel.SetLanguageText(!TimeManager.Instance.IsServerTimeSync || timeRemaining > 0f ? "ui_popup_evmevancraboffer_text_offerexpirein" : "ui_popup_evmevancraboffer_text_offerlastchance");
		UpdateRemainingTimeText();
	}

	private void Update()
	{
		if (timeRemaining > 0f)
		{
			timeRemaining -= Time.deltaTime;
			UpdateRemainingTimeText();
		}
	}

	private void UpdateRemainingTimeText()
	{
		timeText.SetText(!TimeManager.Instance.IsServerTimeSync ? "--:--:--" : DateTimeEx.SecondsToHourMinutesString(Mathf.Max(timeRemaining, 0f)));
	}
}
