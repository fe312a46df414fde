/*
 * Message pop-up for claiming a gift of gems, crystals, skill points and chests. SetGift must be
 * called before showing. It stores the amounts, loads the localised title and message for the
 * message type, and counts how many kinds are non-zero. PrepareBeforeShowPopUp then shows only the
 * non-zero kinds, laid out in a horizontal row that is centred using that count. Closing plays a
 * gem explosion when gems were included.
 */
using UnityEngine;
public class GiftPopUp : AutoSizeMessagePopUp {
	public IconText gemText;
	public IconText crystalText;
	public IconText skillPointText;
	public IconText chestText;
	public SpriteButton claimButton;

	private int claimGemAmount;
	private int claimCrystalAmount;
	private int claimSkillPointAmount;
	private int claimChestAmount;

	private int itemTypeCount;
	/// <summary>
	/// Selects the localisation keys; for example, 2 reads "ui_popup_gift_title_2" and
	/// "ui_popup_gift_message_2".
	/// </summary>
	private int messageType = 1;


	protected override void CloseButtonClickHandler() {
		base.CloseButtonClickHandler();
		if (this.claimGemAmount > 0) {
			// The particle count runs from 10 to 50 as gems go from 0 to 12000, and Mathf.Lerp
			// clamps it at 50 above that. For example, 3000 gems gives t = 0.25, and 10 + 0.25 ×
			// 40 = 20.
			MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(this.claimGemAmount, Mathf.FloorToInt(Mathf.Lerp(10, 50, this.claimGemAmount / 12000.0f)), null, -40);
		}
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();
		int itemCount = 0;
		// Each shown item is placed at x = itemCount·250 − (itemTypeCount−1)·125 + 420. For
		// example, three kinds land at 170, 420 and 670, centred on 420, and a single kind sits at
		// 420.
		float firstItemSpacing = 420;
		float itemSpacing = 250;
		if (this.claimGemAmount > 0) {
			this.gemText.SetText(this.claimGemAmount.ToString(), false, false);
			gemText.transform.SetLocalPositionX(itemCount * itemSpacing - (this.itemTypeCount - 1) * itemSpacing / 2 + firstItemSpacing);
			itemCount++;
			this.gemText.gameObject.SetActiveWithCheck(true);
		}
		else {
			this.gemText.gameObject.SetActiveWithCheck(false);
		}

		if (this.claimCrystalAmount > 0) {
			this.crystalText.SetText(this.claimCrystalAmount.ToString(), false, false);
			crystalText.transform.SetLocalPositionX(itemCount * itemSpacing - (this.itemTypeCount - 1) * itemSpacing / 2 + firstItemSpacing);
			itemCount++;
			this.crystalText.gameObject.SetActiveWithCheck(true);
		}
		else {
			this.crystalText.gameObject.SetActiveWithCheck(false);
		}

		if (this.claimSkillPointAmount > 0) {
			this.skillPointText.SetText(this.claimSkillPointAmount.ToString(), false, false);
			skillPointText.transform.SetLocalPositionX(itemCount * itemSpacing - (this.itemTypeCount - 1) * itemSpacing / 2 + firstItemSpacing);
			itemCount++;
			this.skillPointText.gameObject.SetActiveWithCheck(true);
		}
		else {
			this.skillPointText.gameObject.SetActiveWithCheck(false);
		}

		if (this.claimChestAmount > 0) {
			this.chestText.SetText(this.claimChestAmount.ToString(), false, false);
			chestText.transform.SetLocalPositionX(itemCount * itemSpacing - (this.itemTypeCount - 1) * itemSpacing / 2 + firstItemSpacing);
			itemCount++;
			this.chestText.gameObject.SetActiveWithCheck(true);
		}
		else {
			this.chestText.gameObject.SetActiveWithCheck(false);
		}
	}

	public void SetGift(int gemAmount, int crystalAmount, int skillPointAmount, int chestAmount, int messageType, string otherGiftsString = "") {
		this.claimGemAmount = gemAmount;
		this.claimCrystalAmount = crystalAmount;
		this.claimSkillPointAmount = skillPointAmount;
		this.claimChestAmount = chestAmount;
		this.messageType = messageType;
		string title = Language.Get("ui_popup_gift_title_" + this.messageType, "Game");
		string message = Language.Get("ui_popup_gift_message_" + this.messageType, "Game");
		// The extra text is appended directly to the message with no separator.
		if (! string.IsNullOrEmpty(otherGiftsString)) {
			message += otherGiftsString;
		}
		this.SetMessage(title, message, string.Empty);

		// This count must match the items PrepareBeforeShowPopUp shows, because it centres the
		// row. Both use the same "greater than zero" tests.
		this.itemTypeCount = 0;
		if (this.claimGemAmount > 0) {
			this.itemTypeCount++;
		}
		if (this.claimCrystalAmount > 0) {
			this.itemTypeCount++;
		}
		if (this.claimSkillPointAmount > 0) {
			this.itemTypeCount++;
		}
		if (chestAmount > 0) {
			this.itemTypeCount++;
		}
	}
}
