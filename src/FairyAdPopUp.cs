/*
 * Option pop-up that presents a fairy bonus ad. SetFairyBonus must run before showing, because the
 * title and description are fetched for that bonus. Each showing opens with the yes and no
 * buttons. ShowCollectButton swaps those for a collect button whose callback runs at most once.
 * The enable and disable overrides switch the collect button along with the base buttons.
 */
using UnityEngine;
public class FairyAdPopUp : OptionPopUp {
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dBaseSprite iconSprite;
	public SpriteButton collectRewardButton;

	private Fairy.Bonus currentFairyBonus;
	private System.Action onCollectCallback;

	public void SetFairyBonus(Fairy.Bonus bonus) {
		this.currentFairyBonus = bonus;
	}

	public override bool Init() {
		if (base.Init()) {
			this.collectRewardButton.OnClick += CollectRewardButtonClickHandler;
			return true;
		}
		else {
			return false;
		}
	}

	private void CollectRewardButtonClickHandler() {
		if (this.onCollectCallback != null) {
			this.onCollectCallback();
            // The callback is dropped after its first call, so further taps on the collect button
            // do nothing until ShowCollectButton supplies a new one.
            this.onCollectCallback = null;
		}
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();
		this.titleText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyBonusAdTitle(this.currentFairyBonus));
		this.descriptionText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyBonusAdDescription(this.currentFairyBonus));
		// Every showing resets to the yes/no choice, so a collect state never carries over from an
		// earlier showing.
		this.HideCollectButton();
	}

	public void ShowCollectButton(System.Action callback) {
		this.onCollectCallback = callback;
		this.collectRewardButton.gameObject.SetActive(true);
		this.yesButton.gameObject.SetActive(false);
		this.noButton.gameObject.SetActive(false);
	}

	public void HideCollectButton() {
		this.collectRewardButton.gameObject.SetActive(false);
		this.yesButton.gameObject.SetActive(true);
		this.noButton.gameObject.SetActive(true);
	}

	public override void EnableButtons() {
		base.EnableButtons();
		this.collectRewardButton.IsEnabled = true;
	}

	public override void DisableButtons() {
		base.DisableButtons();
		this.collectRewardButton.IsEnabled = false;
	}
}
