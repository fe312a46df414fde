/*
 * Lists promotional gem set items with a countdown to the end of the promotion. On each showing,
 * the items refresh and the remaining seconds are computed as the promotion's end date minus the
 * server UTC time. Update then redraws the text every frame and subtracts the frame time. It stops
 * once the time runs out or server time is not synced.
 */
using UnityEngine;
public class GemsPackOfferPopUp : PopUp {

	public GemSetPromoIAPItem[] gemSetPromoIAPItems;
	public tk2dTextMesh timeLeftText;

	private double timeRemaining;
	private bool isUpdating = true;

	public override bool Init() {
		if (base.Init()) {
			for (int i = 0; i < this.gemSetPromoIAPItems.Length; i++) {
				this.gemSetPromoIAPItems[i].Init();
			}
			return true;
		}
		return false;
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();
		PromotionManager.Promotion amethystPromotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId("com.evmevan.crabwar.amethystgemset");
		for (int i = 0; i < gemSetPromoIAPItems.Length; i++) {
			gemSetPromoIAPItems[i].UpdateItem();
		}
		// A missing promotion gives zero seconds, so the text reads "0:00:00" and Update stops
		// after its first frame.
		if (amethystPromotion == null) {
			DebugEx.EditorLogWarning("Promotion is null");
			this.timeRemaining = 0;
		}
		else {
			this.timeRemaining = amethystPromotion.endDate.Subtract(MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds;
		}
		UpdateTimeLeft();
		this.isUpdating = true;
	}

	private void UpdateTimeLeft() {
		string timeLeft = string.Empty;
		if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync) {
			timeLeft = "--:--:--";
		}
		else if (this.timeRemaining > 0) {
			timeLeft = DateTimeEx.SecondsToHourMinutesString(this.timeRemaining);
		}
		else {
			timeLeft = "0:00:00";
		}
		// The arguments are used out of order: the label, then the highlight colour code, the
		// time, and the white code, so only the time is drawn highlighted.
		this.timeLeftText.SetText(string.Format("{0} {2}{1}{3}", Language.Get("ui_text_timeleft", "Game"), timeLeft, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
	}

	private void Update() {
		if (isUpdating) {
			UpdateTimeLeft();
			if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync || this.timeRemaining <= 0) {
				this.isUpdating = false;
			}
			// The stop check uses the value just drawn, so the countdown runs one more frame after
			// reaching zero and leaves "0:00:00" on screen.
			this.timeRemaining -= Time.deltaTime;
		}
	}
}
