using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine;

/// <summary>
/// Shows the pending daily dungeon reward (gems or crystals) and offers an ad that doubles it
/// before collection.
/// </summary>
public class DailyDungeonRewardsPopUp : PopUp
{
	public SpriteButton collectRewardButton;

	public SpriteButton watchAdButton;

	public GameObject gemRewardFrame;

	public tk2dTextMesh gemRewardAmountText;

	public GameObject crystalRewardFrame;

	public tk2dTextMesh crystalRewardAmountText;

	public tk2dBaseSprite crystalRewardSprite1;

	public tk2dBaseSprite crystalRewardSprite2;

	public Transform mainFrameTransform;

	public Transform victoryTransform;

	public ParticleSystem starsParticleEffect;

	public SpriteButton collectAdRewardButton;

	public CrystalParticle[] crystalParticles;

	private DailyDungeonManager.Reward currentReward;

	public override bool Init()
	{
		if (base.Init())
		{
			collectRewardButton.OnClick += CollectButtonClickHandler;
			watchAdButton.OnClick += WatchAdButtonClickHandler;
			// Both collect buttons share one handler; after an ad, currentReward has already been
			// doubled, so the same path grants the larger amount.
			collectAdRewardButton.OnClick += CollectButtonClickHandler;
			return true;
		}
		return false;
	}

	protected override void OverlayClickHandler()
	{
		base.OverlayClickHandler();
	}

	private void CollectButtonClickHandler()
	{
		CollectReward();
	}

	private void CollectReward()
	{
		if (currentReward == null)
		{
			return;
		}
		// Gem rewards are granted at once. Crystal rewards are granted only when the first crystal
		// particle reaches its target.
		if (currentReward.type == DailyDungeonManager.RewardType.Gem)
		{
			MonoSingleton<DailyDungeonManager>.Instance.GiveReward(currentReward);
			MonoSingleton<DailyDungeonManager>.Instance.UncollectedReward = null;
			MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(currentReward.amount, 10, null, -40f);
			HidePopUp(false);
			currentReward = null;
			return;
		}
		crystalParticles[0].transform.position = crystalRewardSprite1.transform.position;
		crystalParticles[0].crystalSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(currentReward.crystalData[0]));
		crystalParticles[0].explosionParticle.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButtonIconSprite.transform);
		crystalParticles[0].explosionParticle.SetExplosion(Vector3.right, 200f);
		// This reads the manager's UncollectedReward rather than currentReward, because
		// currentReward is nulled before the particle arrives. The null check means the reward is
		// granted at most once even if this handler runs again.
		crystalParticles[0].explosionParticle.OnTargetReached += delegate(ExplosionParticle particle)
		{
			HidePopUp(false);
			if (MonoSingleton<DailyDungeonManager>.Instance.UncollectedReward != null)
			{
				MonoSingleton<DailyDungeonManager>.Instance.GiveReward(MonoSingleton<DailyDungeonManager>.Instance.UncollectedReward);
				MonoSingleton<DailyDungeonManager>.Instance.UncollectedReward = null;
				MonoSingleton<GameManager>.Instance.TriggerTutorial();
			}
			particle.gameObject.SetActive(false);
		};
		crystalParticles[0].gameObject.SetActive(true);
		crystalRewardSprite1.gameObject.SetActive(false);
		// amount is greater than 1 only after the ad callback sets a crystal reward to 2 and adds
		// the second crystal.
		if (currentReward.amount > 1)
		{
			crystalParticles[1].transform.position = crystalRewardSprite2.transform.position;
			crystalParticles[1].crystalSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(currentReward.crystalData[1]));
			crystalParticles[1].explosionParticle.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButtonIconSprite.transform);
			crystalParticles[1].explosionParticle.SetExplosion(Vector3.right, 200f);
			crystalParticles[1].gameObject.SetActive(true);
			crystalRewardSprite2.gameObject.SetActive(false);
		}
		mainFrameTransform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InOutCubic);
		// With currentReward null, an ad callback that arrives after collection returns early.
		currentReward = null;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// UncollectedReward must be non-null here, since its type is read straight away.
		currentReward = MonoSingleton<DailyDungeonManager>.Instance.UncollectedReward;
		if (currentReward.type == DailyDungeonManager.RewardType.Gem)
		{
			gemRewardFrame.SetActive(true);
		}
		// Both sprites were hidden by a previous collect, so they are re-shown first. The crystal
		// case then hides the second sprite until an ad doubles the reward.
		crystalRewardSprite1.gameObject.SetActive(true);
		crystalRewardSprite2.gameObject.SetActive(true);
		switch (currentReward.type)
		{
		case DailyDungeonManager.RewardType.Gem:
			gemRewardFrame.SetActive(true);
			crystalRewardFrame.SetActive(false);
			gemRewardAmountText.SetText(currentReward.amount.ToString());
			break;
		case DailyDungeonManager.RewardType.Crystal:
		{
			gemRewardFrame.SetActive(false);
			crystalRewardFrame.SetActive(true);
			crystalRewardAmountText.SetText(currentReward.amount.ToString());
			CrystalData data = currentReward.crystalData[0];
			crystalRewardSprite1.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(data));
			// The ad animation moves this sprite to -50, so it is centred again for each new
			// showing.
			crystalRewardSprite1.transform.SetLocalPositionX(0f);
			crystalRewardSprite2.gameObject.SetActive(false);
			break;
		}
		}
		// Collecting tweens the frame to zero scale, so it is restored here.
		mainFrameTransform.localScale = Vector3.one;
		mainFrameTransform.gameObject.SetActive(true);
		victoryTransform.gameObject.SetActive(false);
		collectRewardButton.gameObject.SetActive(true);
		watchAdButton.gameObject.SetActive(true);
		collectAdRewardButton.gameObject.SetActive(false);
		watchAdButton.IsEnabled = true;
		collectRewardButton.IsEnabled = true;
		GameAnalytics.NewDesignEvent("Ads:DungeonReward:Shown");
	}

	protected void WatchAdButtonClickHandler()
	{
		GameAnalytics.NewDesignEvent("Ads:DungeonReward:Watched");
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// With no connection, the buttons stay usable so the player can retry or close.
			watchAdButton.IsEnabled = true;
			closeButton.IsEnabled = true;
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
		}
		else
		{
			watchAdButton.IsEnabled = false;
			collectRewardButton.IsEnabled = false;
			MonoSingleton<AdManager>.Instance.ShowVideoAds("dungeon", ShowVideoAdCallback);
		}
	}

	private void ShowVideoAdCallback(AdManager.VideoAdResult result)
	{
		// A timeout or no available ad still doubles the reward; NO_ADS also shows a message.
		if (result == AdManager.VideoAdResult.SUCCESS || result == AdManager.VideoAdResult.TIMEOUT || result == AdManager.VideoAdResult.NO_ADS)
		{
			if (currentReward == null)
			{
				return;
			}
			if (result == AdManager.VideoAdResult.NO_ADS)
			{
				MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title", "Game"), Language.Get("ui_text_noads_desc", "Game"), MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);
			}
			collectRewardButton.gameObject.SetActive(false);
			watchAdButton.gameObject.SetActive(false);
			collectAdRewardButton.gameObject.SetActive(true);
			// The collect button stays disabled until the doubling animation ends, so the old
			// amount cannot be claimed mid-animation.
			collectAdRewardButton.IsEnabled = false;
			if (currentReward.type == DailyDungeonManager.RewardType.Gem)
			{
				int gemAmount = currentReward.amount;
				gemRewardAmountText.SetText(gemAmount.ToString());
				// For example, 25 gems becomes 50, and the label counts up from 25 to 50 over one
				// second.
				currentReward.amount *= 2;
				DOTween.Sequence().Append(DOTween.To(() => gemAmount, delegate(int x)
				{
					gemAmount = x;
					gemRewardAmountText.SetText(gemAmount.ToString());
				}, currentReward.amount, 1f)).AppendCallback(delegate
				{
					collectAdRewardButton.IsEnabled = true;
				});
			}
			else if (currentReward.type == DailyDungeonManager.RewardType.Crystal)
			{
				// Crystal doubling is fixed at 2, not multiplied; AddSecondCrystal supplies
				// crystalData[1] for the second sprite.
				currentReward.amount = 2;
				currentReward.AddSecondCrystal();
				crystalRewardAmountText.SetText(currentReward.amount.ToString());
				crystalRewardSprite2.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(currentReward.crystalData[1]));
				crystalRewardSprite2.transform.SetLocalPositionX(50f);
				// The first sprite slides from 0 to -50 over 0.5 s. The second appears at +50
				// after 0.3 s, so the pair ends up side by side.
				DOTween.Sequence().Append(crystalRewardSprite1.transform.DOLocalMoveX(-50f, 0.5f).SetEase(Ease.InOutSine)).InsertCallback(0.3f, delegate
				{
					crystalRewardSprite2.gameObject.SetActive(true);
				})
					.AppendCallback(delegate
					{
						collectAdRewardButton.IsEnabled = true;
					});
			}
		}
		else
		{
			// On ad failure both buttons are restored, so the base reward can still be collected.
			watchAdButton.IsEnabled = true;
			collectRewardButton.IsEnabled = true;
			MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_genericerror_title", "Game"), Language.Get("ui_text_genericerror_desc", "Game"), MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);
		}
	}

	public override void EnableButtons()
	{
		base.EnableButtons();
		watchAdButton.IsEnabled = true;
		collectRewardButton.IsEnabled = true;
	}

	public override void DisableButtons()
	{
		base.DisableButtons();
		watchAdButton.IsEnabled = false;
		collectRewardButton.IsEnabled = false;
	}
}
