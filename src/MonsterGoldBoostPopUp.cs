/*
 * Shows the state of the monster gold boost power-up and lets the player start it by watching a
 * rewarded video. Init caches the power-up and wires the buttons. PrepareBeforeShowPopUp and the
 * ad callback call UpdateDisplay to switch between the active group and the inactive group. The
 * active group has a countdown that Update refreshes every frame, and the inactive group has the
 * watch button. While a video plays, the close and watch buttons are both disabled, and the
 * callback re-enables them itself only on failure.
 */
using UnityEngine;
using tk2dRuntime.TileMap;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;

public class MonsterGoldBoostPopUp : PopUp 
{
	#region Data ID references
	#endregion
	
	#region Public variables
	public SpriteButton watchAdButton;
	public SpriteButton okButton;
	public tk2dTextMesh timeText;
	public GameObject activeGroup;
	public GameObject inactiveGroup;
	#endregion
	
	#region Protected variables
	#endregion
	
	#region Private variables
	/// <summary>
	/// Cached in Init, and Update and UpdateDisplay dereference it, so Init must run before the
	/// pop-up is shown or updated.
	/// </summary>
	private PowerUp powerUp;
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
			powerUp = PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp;
			closeButton.OnClick += CloseButtonClickHandler;
			watchAdButton.OnClick += WatchAdButtonClickHandler;
			okButton.OnClick += CloseButtonClickHandler;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Writes the countdown only while the boost runs. When the boost ends, the text keeps its last
	/// value until the next UpdateDisplay swaps the groups.
	/// </summary>
	void Update()
	{
		if (powerUp.IsActive)
		{
			timeText.SetText(DateTimeEx.SecondsToMinutesString(powerUp.DurationRemaining), false);
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		UpdateDisplay();
	}

	protected void UpdateDisplay()
	{
		if (powerUp.IsActive)
		{
			activeGroup.SetActive(true);
			inactiveGroup.SetActive(false);
			watchAdButton.IsEnabled = false;
		}
		else
		{
			activeGroup.SetActive(false);
			inactiveGroup.SetActive(true);
			watchAdButton.IsEnabled = true;
		}
		// Close is re-enabled here because the ad flow disables it while a video plays.
		closeButton.IsEnabled = true;
	}

	protected void WatchAdButtonClickHandler()
	{
		// Recorded on every tap and before the reachability check, so a tap made while offline is
		// counted too.
		PlayerSystem.Instance.RecordGoldBoostAdWatched();
		// Without internet connection
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			watchAdButton.IsEnabled = true;
			closeButton.IsEnabled = true;
			PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
		}
		else
		{
			closeButton.IsEnabled = false;
			watchAdButton.IsEnabled = false;
			AdManager.Instance.ShowVideoAds("goldboost", ShowVideoAdCallback);
		}
	}

	private void ShowVideoAdCallback(AdManager.VideoAdResult result)
	{
		// TIMEOUT and NO_ADS are treated like a finished video, so the boost is still granted when
		// no ad could be shown. Every other result counts as failure.
		if (result == AdManager.VideoAdResult.SUCCESS || result == AdManager.VideoAdResult.TIMEOUT || result == AdManager.VideoAdResult.NO_ADS)
		{
			if (result == AdManager.VideoAdResult.NO_ADS)
			{
                UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title", "Game"),
					Language.Get("ui_text_noads_desc", "Game"),
					SpriteSettingManager.Instance.internetRequiredSprite);
			}
			// CanActivate keeps the boost from being activated twice. UpdateDisplay then hides the
			// watch button and starts showing the countdown.
			if (PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp.CanActivate())
			{
				PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp.Activate();
                UpdateDisplay();
			}
		}
		else
		{
			watchAdButton.IsEnabled = true;
			closeButton.IsEnabled = true;
            UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_genericerror_title", "Game"),
				Language.Get("ui_text_genericerror_desc", "Game"),
				SpriteSettingManager.Instance.internetRequiredSprite);
		}
	}
	#endregion
}
