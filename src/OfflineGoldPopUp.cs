/*
 * Shows uncollected offline gold and lets the player collect it as is or watch a rewarded video
 * for a bonus. On each show, PrepareBeforeShowPopUp resets the ad bonus and computes extra gold
 * from an active super gold boost. It then tweens the displayed amount up to include that extra. A
 * successful ad swaps the two starting buttons for the ad-reward collect button and computes the
 * ad bonus. It then tweens the text for one second before enabling that button. Either collect
 * handler adds the stored extras to PlayerSystem's uncollected gold, calls GameManager to collect
 * it and hides the pop-up.
 */
using UnityEngine;
using tk2dRuntime.TileMap;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class OfflineGoldPopUp : PopUp 
{
	#region Data ID references
	#endregion
	
	#region Public variables
	public SpriteButton watchAdButton;
	public SpriteButton collectButton;
	public IconText goldText;
	public SpriteButton collectAdRewardButton;
    public GameObject goldBoostIconObject;
	#endregion
	
	#region Protected variables
	#endregion
	
	#region Private variables
	/// <summary>
	/// Bonus earned from the rewarded video. It stays zero until an ad callback succeeds and is
	/// reset on every show.
	/// </summary>
	private ObscuredBigNumber adRewardExtraGold = new ObscuredBigNumber();
    /// <summary>
    /// Extra gold from the super-active gold boost, recomputed on every show. Both collect paths
    /// add it.
    /// </summary>
    private ObscuredBigNumber clawOfMidasExtraGold = new ObscuredBigNumber();
	/// <summary>
	/// Static and shared by every instance. It lets DOTween interpolate BigNumber values.
	/// </summary>
	private static BigNumber.TweenPlugin bigNumberTweenPlugin = new BigNumber.TweenPlugin();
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
			watchAdButton.OnClick += WatchAdButtonClickHandler;
			collectButton.OnClick += CollectButtonClickHandler;
			collectAdRewardButton.OnClick += CollectAdRewardButtonClickHandler;
			return true;
		}

		return false;
	}

	protected void WatchAdButtonClickHandler()
	{
		// Without internet connection
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			watchAdButton.IsEnabled = true;
			collectButton.IsEnabled = true;
			PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
		}
		else
		{
			watchAdButton.IsEnabled = false;
			collectButton.IsEnabled = false;
            GameAnalytics.NewDesignEvent("Ads:QueenGold:Watched");
			AdManager.Instance.ShowVideoAds("offlinegold", ShowVideoAdCallback);
		}
	}

	private void ShowVideoAdCallback(AdManager.VideoAdResult result)
	{
		if (result == AdManager.VideoAdResult.SUCCESS || result == AdManager.VideoAdResult.TIMEOUT || result == AdManager.VideoAdResult.NO_ADS)
		{
			if (result == AdManager.VideoAdResult.NO_ADS)
			{
			UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title", "Game"),
					Language.Get("ui_text_noads_desc", "Game"),
					SpriteSettingManager.Instance.internetRequiredSprite);
			}
			// Apply bonus
            BigNumber totalGold = PlayerSystem.Instance.UncollectedOfflineGold.ToBigNumber() + clawOfMidasExtraGold.ToBigNumber();
            BigNumber extraOfflineGold = BigNumber.Round(totalGold * FormulaSettings.Instance.monsterGoldVars.offlineGoldBonusMultiplier);
            
            goldText.SetText(NumberUtils.ToGameDisplayString(totalGold));
            adRewardExtraGold = extraOfflineGold;
			// The plain collect button is hidden, so the bonus can be taken only through the
			// ad-reward button. That button stays disabled until the tween ends.
			collectButton.gameObject.SetActive(false);
			watchAdButton.gameObject.SetActive(false);
			collectAdRewardButton.gameObject.SetActive(true);
			collectAdRewardButton.IsEnabled = false;

			// The getter and setter close over the local totalGold, so the tween only changes the
			// text. The gold actually awarded comes from adRewardExtraGold.
			DOTween.Sequence()
				.Append(DOTween.To(bigNumberTweenPlugin, () =>
				{
					return totalGold;
				}, x =>
				{
					totalGold = x;
					goldText.SetText(NumberUtils.ToGameDisplayString(totalGold));
				}, totalGold + extraOfflineGold, 1f))
				.AppendCallback(() =>
				{
					collectAdRewardButton.IsEnabled = true;
				});
		}
		else
		{
			// On failure both starting buttons come back, so the player can retry or collect
			// without the bonus.
			watchAdButton.IsEnabled = true;
			collectButton.IsEnabled = true;

            UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_genericerror_title", "Game"),
				Language.Get("ui_text_genericerror_desc", "Game"),
				SpriteSettingManager.Instance.internetRequiredSprite);
		}
	}

	protected void CollectButtonClickHandler()
	{
		collectButton.IsEnabled = false;
        // Each handler disables its button before adding, so a second tap cannot add the extra
        // twice. This one folds only the boost extra into PlayerSystem's uncollected gold before
        // calling CollectOfflineGold.
        PlayerSystem.Instance.UncollectedOfflineGold = PlayerSystem.Instance.UncollectedOfflineGold.ToBigNumber() + clawOfMidasExtraGold.ToBigNumber();
        GameManager.Instance.CollectOfflineGold();
		HidePopUp();
	}

	protected void CollectAdRewardButtonClickHandler()
	{
		collectAdRewardButton.IsEnabled = false;
		// Both extras are added. For example, 1000 offline gold, a 500 boost extra and a 3000 ad
		// bonus store 4500 before collection.
		PlayerSystem.Instance.UncollectedOfflineGold = PlayerSystem.Instance.UncollectedOfflineGold.ToBigNumber() + adRewardExtraGold.ToBigNumber() + clawOfMidasExtraGold.ToBigNumber();
        GameManager.Instance.CollectOfflineGold();
		HidePopUp();
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// Cleared on every show so a bonus from an earlier ad cannot carry into a later collect.
		adRewardExtraGold = ObscuredBigNumber.ZERO;
        BigNumber offlineGold = PlayerSystem.Instance.UncollectedOfflineGold;
        goldText.SetText(NumberUtils.ToGameDisplayString(offlineGold));

        if (PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp.IsSuperActive)
        {
            // For example, 1000 offline gold with a multiplier of 0.5 gives 500 extra, and the
            // text counts from 1000 to 1500 over one second.
            clawOfMidasExtraGold = BigNumber.Round(offlineGold * FormulaSettings.Instance.monsterGoldVars.monsterGoldBoostMultiplier);
            BigNumber extraGold = clawOfMidasExtraGold;
            DOTween.Sequence()
                .Append(DOTween.To(bigNumberTweenPlugin, () =>
                {
                    return offlineGold;
                }, x =>
                {
                    offlineGold = x;
                    goldText.SetText(NumberUtils.ToGameDisplayString(offlineGold));
                }, offlineGold + extraGold, 1f));

            goldBoostIconObject.SetActiveWithCheck(true);
        }
        else
        {
            clawOfMidasExtraGold = ObscuredBigNumber.ZERO;
            goldBoostIconObject.SetActiveWithCheck(false);
        }

		// Restores the starting layout, since an earlier ad flow may have left only the ad-reward
		// button visible.
		collectButton.gameObject.SetActive(true);
		watchAdButton.gameObject.SetActive(true);
		collectAdRewardButton.gameObject.SetActive(false);
        GameAnalytics.NewDesignEvent("Ads:QueenGold:Shown");
	}

	/// <summary>
	/// Only the two starting buttons are touched here. The ad flow sets the ad-reward button's
	/// state.
	/// </summary>
	public override void EnableButtons()
	{
		base.EnableButtons();
		watchAdButton.IsEnabled = true;
		collectButton.IsEnabled = true;
	}

	public override void DisableButtons()
	{
		base.DisableButtons();
		watchAdButton.IsEnabled = false;
		collectButton.IsEnabled = false;
	}
	#endregion
}
