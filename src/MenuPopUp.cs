using UnityEngine;

public class MenuPopUp : PopUp
{	
	#region Attributes
	[Header("Buttons")]

	//Buttons to toggle in and out of interactable
	public tk2dUIItem crystalsButton;

	[Header("Others")]

	//Game objects in inspector
	public AlertIcon achievementButtonAlertIcon;
	public AlertIcon evolutionButtonAlertIcon;
	public AlertIcon crystalButtonAlertIcon;
	public GameObject freePearlTextObject;
	#endregion
	
	#region Initialize Methods
	public override bool Init()
	{
		if (base.Init())
		{
			// The achievement and crystal alert icons are added under the settings button's alert
			// icon, once per successful Init.
			MonoSingleton<UIManager>.Instance.settingsButtonAlertIcon.AddChild(achievementButtonAlertIcon);
            MonoSingleton<UIManager>.Instance.settingsButtonAlertIcon.AddChild(crystalButtonAlertIcon);
			
			return true;
		}
		return false;
	}
	#endregion
	
	#region UI Methods
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
        
		// The free pearl text shows until all four follow rewards are claimed. BringToFront
		// repeats this so the text updates when the menu is in front again.
		freePearlTextObject.SetActiveWithCheck(!(MonoSingleton<RewardManager>.Instance.IsFollowFacebookRewarded && MonoSingleton<RewardManager>.Instance.IsFollowInstagramRewarded && MonoSingleton<RewardManager>.Instance.IsFollowTwitterRewarded && MonoSingleton<RewardManager>.Instance.IsFollowYoutubeRewarded));
	}

	public override void ShowPopUp(bool isSilent = false)
	{
		base.ShowPopUp(isSilent);

		// The interstitial chance is reset on open. BringToFront then tries an interstitial each
		// time the menu comes back to the front.
		MonoSingleton<AdManager>.Instance.ResetInterstitialChance();
	}

	public override void BringToFront()
	{
		base.BringToFront();

		MonoSingleton<AdManager>.Instance.ShowInterstitialWithChance("main_menu");

		freePearlTextObject.SetActiveWithCheck(!(MonoSingleton<RewardManager>.Instance.IsFollowFacebookRewarded && MonoSingleton<RewardManager>.Instance.IsFollowInstagramRewarded && MonoSingleton<RewardManager>.Instance.IsFollowTwitterRewarded && MonoSingleton<RewardManager>.Instance.IsFollowYoutubeRewarded));
	}

	public void ShowSettingsPopUp()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.SETTINGS);
	}

	public void ShowAchievementsPopUp()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.ACHIEVEMENTS);
	}

	public void ShowEvolutionPopUp()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.EVOLUTIONS);
	}

	public void ShowCrystalsPopUp()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CRYSTAL);
	}

	public void ShowStatisticsPopUp()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.STATISTICS);
	}

	public void ShowCreditsPopUp()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CREDITS);
	}

	public void ShowHelpPopUp()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.HELP);
	}

	public void ShowFollowUsPopUp()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.FOLLOW_US);
	}

	public void ShowGameServiceAchievementUI()
	{
		// When not logged in, this only starts a connect with the cloud save login handler; the
		// achievement UI is not shown in this call.
		if(GameAgent.Instance.isLogined ())
		{
			MonoSingleton<UIManager>.Instance.ShowGameServiceAchievementUI();
		}
		else
		{
			GameAgent.Instance.connect (MonoSingleton<CloudSaveManager>.Instance.GameAgentLoginHandler, true);
		}
	
	}
	
	public void ShowMoreGames()
	{
		MonoSingleton<UIManager>.Instance.ShowMoreGames();
	}
	
	public void OpenRateAppUrl()
	{
		MonoSingleton<UIManager>.Instance.OpenRateAppUrl();
	}
	
	public void ShowLanguagesPopUp()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.LANGUAGES);
	}
	#endregion
}
