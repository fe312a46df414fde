using UnityEngine;
using GameAnalyticsSDK;

public class EventFairyRewardPopUp : PopUp
{
    private const string FORMAT = "x {0}";

    public tk2dTextMesh amountText;
    public SpriteButton collectButton;
    public SpriteButton watchAdButton;
    public SpriteButton collectAdRewardButton;

    public override bool Init()
    {
		if (base.Init()) 
		{
			collectButton.OnClick += CollectButtonClickHandler; 
			watchAdButton.OnClick += WatchAdButtonClickHandler;
            collectAdRewardButton.OnClick += CollectAdRewardButtonClickHandler;

			return true;
		}
		
		return false;
    }
    
    private void ShowWatchAdUI()
    {
		amountText.SetText(string.Format(FORMAT, 1), true);
		collectButton.gameObject.SetActiveWithCheck(true);
		watchAdButton.gameObject.SetActiveWithCheck(true);
		collectAdRewardButton.gameObject.SetActiveWithCheck(false);
    }
    
    private void ShowAdRewardsUI()
    {
		// "x 2" matches the FairyEventTriggerDouble effect played on collect.
		amountText.SetText(string.Format(FORMAT, 2), true);
		collectButton.gameObject.SetActiveWithCheck(false);
		watchAdButton.gameObject.SetActiveWithCheck(false);
		collectAdRewardButton.gameObject.SetActiveWithCheck(true);
    }

    private void WatchAdButtonClickHandler()
	{
        GameAnalytics.NewDesignEvent("Ads:EventFairy:Watched");
        
		// When offline, the popup stays on the watch-ad choice and no ad is requested.
		if (Application.internetReachability == NetworkReachability.NotReachable) 
		{
			ShowWatchAdUI();
			PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
			return;
		}
		
		// Blocks repeat taps while the ad runs. Only a failed result re-enables it.
		watchAdButton.IsEnabled = false;
		collectButton.gameObject.SetActiveWithCheck(false);
		watchAdButton.gameObject.SetActiveWithCheck(false);
		AdManager.Instance.ShowVideoAds("eventfairy", ShowVideoAdCallback);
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

                // The objective is credited once for SUCCESS, TIMEOUT and NO_ADS alike.
                MissionManager.Instance.TriggerMissionObjective(MissionManager.Objective.FairyFragments, 1);
                ShowAdRewardsUI();
			}
			else
			{
                MissionManager.Instance.TriggerMissionObjective(MissionManager.Objective.FairyFragments, 1);
                ShowAdRewardsUI();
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
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.FairyEventTrigger);
		HidePopUp(false);
    }

    private void CollectAdRewardButtonClickHandler()
    {	
		collectAdRewardButton.IsEnabled = false;
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.FairyEventTriggerDouble);
		HidePopUp(false);
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        
		// Each collect handler leaves its button disabled. Here all three are re-enabled for each
		// new show.
		watchAdButton.IsEnabled = true;
		collectAdRewardButton.IsEnabled = true;
		collectButton.IsEnabled = true;

		// Each show resets the amount to x 1 and hides the ad-reward button.
		ShowWatchAdUI();

        GameAnalytics.NewDesignEvent("Ads:EventFairy:Shown");
    }
}
