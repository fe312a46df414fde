using UnityEngine;
using GameAnalyticsSDK;

public class EventBugRewardPopup : PopUp
{
    private const string FORMAT = "x {0}";

	public tk2dTextMesh amountText;
	public SpriteButton collectButton;
	public SpriteButton watchAdButton;
	public SpriteButton collectAdRewardButton;
	public tk2dLocalizedText descLocalized;

	public override bool Init ()
	{
		if (base.Init()) {
			collectButton.OnClick += CollectButtonClickHandler; 
			watchAdButton.OnClick += WatchAdButtonClickHandler;
			collectAdRewardButton.OnClick += CollectAdRewardButtonClickHandler;

			UpdateText (1);
			return true;
		}
		
		return false;
	}

	private void UpdateText(int count = 1){
		if (descLocalized != null)
			descLocalized.LocalizeTextFormat (count); 
	} 

	private void ShowWatchAdUI() {
		collectButton.gameObject.SetActiveWithCheck(true);
		watchAdButton.gameObject.SetActiveWithCheck(true);
		collectAdRewardButton.gameObject.SetActiveWithCheck(false);
		UpdateText (1);
	}
	
	private void ShowAdRewardsUI() {
		collectButton.gameObject.SetActiveWithCheck(false);
		watchAdButton.gameObject.SetActiveWithCheck(false);
		collectAdRewardButton.gameObject.SetActiveWithCheck(true);
		// 5 matches the ExpPerBug * 5 granted by the ad path.
		UpdateText (5);
	}

	private void WatchAdButtonClickHandler() 
	{
		// Logged before the reachability check, so offline taps are counted as watched too.
		GameAnalytics.NewDesignEvent ("Ads:EventBug:Watched");
		
		// Check to see if we have an internet connection first
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			ShowWatchAdUI();
			PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
			return;
		}

		// Disabled before the ad starts so repeated taps cannot request a second ad. Only the
		// failure callback or EnableButtons turns it back on.
		watchAdButton.IsEnabled = false;
		
		collectButton.gameObject.SetActiveWithCheck(false);
		watchAdButton.gameObject.SetActiveWithCheck(false);
		
		AdManager.Instance.ShowVideoAds("eventbug", ShowVideoAdCallback);
	}

	private void ShowVideoAdCallback(AdManager.VideoAdResult result)
	{
		// TIMEOUT and NO_ADS grant the ad reward just like SUCCESS. Any other result counts as
		// a failure and restores the watch-ad choice.
		if (result == AdManager.VideoAdResult.SUCCESS || result == AdManager.VideoAdResult.TIMEOUT || result == AdManager.VideoAdResult.NO_ADS) 
		{        
			if (result == AdManager.VideoAdResult.NO_ADS) 
			{
				UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title", "Game"),
				                                              Language.Get("ui_text_noads_desc", "Game"),
				                                              SpriteSettingManager.Instance.internetRequiredSprite);
				// Adds four times ExpPerBug, the gap between the x5 ad reward and the base reward.
				// With ExpPerBug 10 this is 10 * 5 - 10 = 40.
				MonthlyLevelManager.Instance.AddExp(EventBugManager.Instance.ExpPerBug * 5 - EventBugManager.Instance.ExpPerBug);
				ShowAdRewardsUI ();
			}
			else
			{
				MonthlyLevelManager.Instance.AddExp(EventBugManager.Instance.ExpPerBug * 5 - EventBugManager.Instance.ExpPerBug);
				ShowAdRewardsUI ();
			}
		}
		else 
		{
			UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_genericerror_title", "Game"),
			                                              Language.Get("ui_text_genericerror_desc", "Game"),
			                                              SpriteSettingManager.Instance.internetRequiredSprite);
            
			ShowWatchAdUI();
			watchAdButton.IsEnabled = true;
		}
	}

	private void CollectButtonClickHandler() 
    {
		collectButton.IsEnabled = false;
		// The effect starts at a fixed offset from collectAdRewardButton on both collect paths, so
		// the plain and ad rewards fly from the same spot.
		EventBugManager.Instance.PlayExpEffect (collectAdRewardButton.transform.position + new Vector3 (225f, -47f, 0f), EventBugManager.Instance.ExpPerBug);
		HidePopUp(false);
	}

	private void CollectAdRewardButtonClickHandler() 
    {
		collectAdRewardButton.IsEnabled = false;
		EventBugManager.Instance.PlayExpEffect (collectAdRewardButton.transform.position + new Vector3 (225f, -47f, 0f), EventBugManager.Instance.ExpPerBug * 5);
		HidePopUp(false);
	}

	protected override void PrepareBeforeShowPopUp() 
	{
		base.PrepareBeforeShowPopUp();
		// Every show starts again from the watch-ad choice at x1.
		ShowWatchAdUI();

        GameAnalytics.NewDesignEvent("Ads:EventBug:Shown");
    }
    
    public override void EnableButtons()
    {
        base.EnableButtons();

        collectButton.IsEnabled = true;
        watchAdButton.IsEnabled = true;
        collectAdRewardButton.IsEnabled = true;
    }

    public override void DisableButtons()
    {
        base.DisableButtons();

        collectButton.IsEnabled = false;
        watchAdButton.IsEnabled = false;
        collectAdRewardButton.IsEnabled = false;
    }
}
