/*
 * The VIP subscription's daily rewards (VIP_PACK_CLAIM). Each server day since the subscription
 * started gives the next day's items; days not yet claimed are claimed together, and a day already
 * claimed gives nothing more. Claiming the last day ends the subscription.
 */
using UnityEngine;

public class VipPackClaimPopUp : PopUp {
	public tk2dTextMesh dayText;
	public tk2dTextMesh rewardText;
	public SpriteButton claimButton;

	public override bool Init() {
		if (base.Init()) {
			this.claimButton.OnClick += ClaimButtonClickHandler;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Started on day 1 and opened on day 3 with one day claimed: 2. Unknown server time gives 0.
	/// </summary>
	private int DaysToClaim {
		get {
			SubscriptionShopItem vipPackItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
			if (!vipPackItem.IsActive || !MonoSingleton<TimeManager>.Instance.IsServerTimeSync) {
				return 0;
			}
			int daysStarted = (MonoSingleton<TimeManager>.Instance.ServerUtcTime.Date - vipPackItem.startDate.Value.Date).Days + 1;
			return Mathf.Min(daysStarted, vipPackItem.dailyItems.Length) - vipPackItem.collectedDays;
		}
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();
		SubscriptionShopItem vipPackItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
		int days = DaysToClaim;
		int gems = 0;
		for (int i = 0; i < days; i++) {
			ShopItem.ItemData itemData = vipPackItem.dailyItems[vipPackItem.collectedDays + i];
			if (itemData.itemType == ShopItem.ItemType.Gems) {
				gems += itemData.quantity;
			}
		}
		this.dayText.SetText(string.Format("{0}/{1}", vipPackItem.collectedDays + Mathf.Max(days, 0), vipPackItem.dailyItems.Length));
		this.rewardText.SetText(string.Format(Language.Get("ui_textformat_gem", "Game"), gems));
		this.claimButton.IsEnabled = days > 0;
	}

	private void ClaimButtonClickHandler() {
		int days = DaysToClaim;
		if (days <= 0) {
			return;
		}
		SubscriptionShopItem vipPackItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
		MonoSingleton<ShopManager>.Instance.DeliverItemData(vipPackItem, vipPackItem.Claim(days));
		PlayerSystem.Instance.SyncDisplayedGems();
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUY_GEM);
		this.HidePopUp();
		MonoSingleton<GameManager>.Instance.SaveGame(true);
	}
}
