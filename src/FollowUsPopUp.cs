/*
 * Rewards gems for visiting the game's Facebook, Twitter, Instagram and YouTube pages. Each
 * Open...Url method asks the reward manager to grant the reward, marks that network as pending if
 * the grant succeeds, and then opens the page. When the app resumes from pause, as it does on
 * returning from the page, each pending network hides its reward badge and plays a gem explosion
 * from the badge's position, then clears its flag. Badges show the follow reward amount, and each
 * showing hides the badges already rewarded.
 */
using UnityEngine;
public class FollowUsPopUp : PopUp {

	/// <summary>
	/// Yields, for example, "x50" for a reward amount of 50.
	/// </summary>
	private const string FREE_GEM_TEXT_FORMAT = "x{0}";

	public IconText facebookFreeGemText;
	public IconText twitterFreeGemText;
	public IconText instagramFreeGemText;
	public IconText youtubeFreeGemText;

	/// <summary>
	/// Each flag is set between a successful grant and the next resume; PrepareBeforeShowPopUp also
	/// clears it.
	/// </summary>
	private bool isPressingFacebook;
	private bool isPressingTwitter;
	private bool isPressingInstagram;
	private bool isPressingYoutube;

	public override bool Init() {
		if (base.Init()) {
			// The amount is read once here, so the badge texts are not refreshed on later
			// showings.
			int amount = MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount();
			this.facebookFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, amount), true, false);
			this.twitterFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, amount), true, false);
			this.instagramFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, amount), true, false);
			this.youtubeFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, amount), true, false);
			return true;
		}
		return false;
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();
		this.facebookFreeGemText.gameObject.SetActiveWithCheck(! MonoSingleton<RewardManager>.Instance.IsFollowFacebookRewarded);
		this.twitterFreeGemText.gameObject.SetActiveWithCheck(! MonoSingleton<RewardManager>.Instance.IsFollowTwitterRewarded);
		this.instagramFreeGemText.gameObject.SetActiveWithCheck(! MonoSingleton<RewardManager>.Instance.IsFollowInstagramRewarded);
		this.youtubeFreeGemText.gameObject.SetActiveWithCheck(! MonoSingleton<RewardManager>.Instance.IsFollowYoutubeRewarded);
		// Clearing the flags drops any effect still pending from an earlier showing.
		this.isPressingFacebook = false;
		this.isPressingTwitter = false;
		this.isPressingInstagram = false;
		this.isPressingYoutube = false;
	}

	private void OnApplicationPause(bool isPause) {
		// Acts only on resume, when isPause is false, and only while the pop-up is active. The
		// reward was already granted at the tap, so this step only updates the badge and plays the
		// effect.
		if (this.isActiveAndEnabled && ! isPause) {
			if (this.isPressingFacebook) {
				this.facebookFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount(), 10, this.facebookFreeGemText.transform.position);
				this.isPressingFacebook = false;
			}
			if (this.isPressingTwitter) {
				this.twitterFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount(), 10, this.twitterFreeGemText.transform.position);
				this.isPressingTwitter = false;
			}
			if (this.isPressingInstagram) {
				this.instagramFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount(), 10, this.instagramFreeGemText.transform.position);
				this.isPressingInstagram = false;
			}
			if (this.isPressingYoutube) {
				this.youtubeFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount(), 10, this.youtubeFreeGemText.transform.position);
				this.isPressingYoutube = false;
			}
		}
	}

	public void OpenFacebookUrl() {
		// The reward is granted before the page opens. When the grant returns false, the page
		// still opens but no effect is queued for the resume.
		bool rewardResult = MonoSingleton<RewardManager>.Instance.GiveFacebookReward();
		if (rewardResult) {
			this.isPressingFacebook = true;
		}
		MonoSingleton<UIManager>.Instance.OpenFacebookUrl();
	}

	public void OpenTwitterUrl() {
		bool rewardResult = MonoSingleton<RewardManager>.Instance.GiveTwitterReward();
		if (rewardResult) {
			this.isPressingTwitter = true;
		}
		MonoSingleton<UIManager>.Instance.OpenTwitterUrl();
	}

	public void OpenYoutubeUrl() {
		bool rewardResult = MonoSingleton<RewardManager>.Instance.GiveYoutubeReward();
		if (rewardResult) {
			this.isPressingYoutube = true;
		}
		MonoSingleton<UIManager>.Instance.OpenYoutubeUrl();
	}

	public void OpenInstagramUrl() {
		bool rewardResult = MonoSingleton<RewardManager>.Instance.GiveInstagramReward();
		if (rewardResult) {
			this.isPressingInstagram = true;
		}
		MonoSingleton<UIManager>.Instance.OpenInstagramUrl();
	}
}
