using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Seasonal event pop-up. It shows reward ranges, mission progress and a countdown; claiming grants
/// the rewards and unlocks the event creature skin.
/// </summary>
public class EasterEventPopUp : PopUp
{
	public tk2dTextMesh pearlAmountText;

	public tk2dTextMesh gemAmountText;

	public tk2dTextMesh genePointAmountText;

	public tk2dTextMesh eventDateText;

	public tk2dTextMesh timeLeftText;

	public tk2dTextMesh progressText;

	public GameObject progressObject;

	public GameObject claimButtonObject;

	public SpriteButton claimButton;

	public tk2dTextMesh lockedText;

	public tk2dBaseSprite closeButtonSprite;

	public GameObject lockedObject;

	public tk2dBaseSprite specialCreatureSkinSprite;

	public tk2dTextMesh specialCreatureSkinNameText;

	public ToggleSprite backgroundToggleSprite;

	public tk2dSpriteGroup frameBackgrounds;

	public Color frameEnabledColor;

	public Color frameDisabledColor;

	public Color closeEnabledTintColor;

	public Color closeDisabledTintColor;

	private double timeRemaining;

	private bool isUpdating = true;

	public override bool Init()
	{
		if (base.Init())
		{
			claimButton.OnClick += ClaimButtonClickHandler;
			return true;
		}
		return false;
	}

	private void ClaimButtonClickHandler()
	{
		// Claiming does nothing until the mission target is complete; the button is shown only in
		// that state.
		if (MonoSingleton<MissionManager>.Instance.FairyEventMission.IsTargetComplete)
		{
			EventsManager.Event eventByEventCode = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("EASTER2018_BFLY");
			MonoSingleton<EventsManager>.Instance.CompleteEvent(eventByEventCode);
			int gemAmount = 0;
			int crystalAmount = 0;
			int skillPointAmount = 0;
			CrystalData[] crystalDataList = new CrystalData[0];
			for (int i = 0; i < eventByEventCode.eventData.eventRewards.Length; i++)
			{
				RewardData rewardData = MonoSingleton<RewardManager>.Instance.GiveReward(eventByEventCode.eventData.eventRewards[i]);
				// If two rewards share a type, the effect shows the later amount. Types other than
				// these three are granted but not shown in the effect.
				switch (rewardData.type)
				{
				case RewardItemData.RewardType.Gem:
					gemAmount = rewardData.amount;
					break;
				case RewardItemData.RewardType.Crystal:
					crystalAmount = rewardData.amount;
					// Crystal rewards are expected to be CrystalRewardData.
					crystalDataList = (rewardData as CrystalRewardData).crystalDataList;
					break;
				case RewardItemData.RewardType.SkillPoint:
					skillPointAmount = rewardData.amount;
					break;
				}
			}
			EasterEventRewardEffect rewardEffect = MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.EasterEventReward) as EasterEventRewardEffect;
			rewardEffect.gemAmount = gemAmount;
			rewardEffect.crystalAmount = crystalAmount;
			rewardEffect.skillPointAmount = skillPointAmount;
			rewardEffect.crystalDataList = crystalDataList;
			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.EasterEventReward);
			SpecialCreatureSlot creatureSlot = SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab);
			SpecialCreatureSystem.Instance.UnlockSpecialSkins("EASTER2018");
			// If the creature itself is still locked, its offer date is reset and the offer button
			// is shown.
			if (creatureSlot.IsLocked)
			{
				PlayerSystem.Instance.ResetEvmevanCrabOfferDate();
				MonoSingleton<UIManager>.Instance.ShowEvmevanCrabOfferButton(true);
			}
			AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Completed", eventByEventCode.eventCode));
			HidePopUp(false);
			MonoSingleton<UIManager>.Instance.HideButterflyEventButton(true);
			// Saving right after granting keeps the claimed state and rewards together.
			MonoSingleton<GameManager>.Instance.SaveGame(true);
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		EventsManager.Event eventByEventCode = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("EASTER2018_BFLY");
		// The event stays locked until both the progress and prestige requirement passes and the
		// event data has loaded from the server.
		bool isUnlocked = eventByEventCode.CheckIsUnlocked((int)PlayerSystem.Instance.Progress, PlayerSystem.Instance.PrestigeCount) && MonoSingleton<EventsManager>.Instance.IsEventLoadedFromServer;
		ToggleLocked(!isUnlocked);
		if (isUnlocked)
		{
			if (!MonoSingleton<MissionManager>.Instance.FairyEventMission.IsTargetComplete)
			{
				claimButtonObject.SetActiveWithCheck(false);
				progressObject.SetActiveWithCheck(true);
			}
			else
			{
				claimButtonObject.SetActiveWithCheck(true);
				progressObject.SetActiveWithCheck(false);
			}
			AnalyticsManager.SendUniqueDesignEvent(eventByEventCode.eventCode, string.Format("Events:{0}:Started", eventByEventCode.eventCode));
		}
		for (int i = 0; i < eventByEventCode.eventData.eventRewards.Length; i++)
		{
			// Each range is shown as "min - max", for example "10 - 20"; these three types are
			// expected to be RangeRewardItemData.
			RangeRewardItemData rangeRewardItemData = eventByEventCode.eventData.eventRewards[i] as RangeRewardItemData;
			switch (eventByEventCode.eventData.eventRewards[i].type)
			{
			case RewardItemData.RewardType.Gem:
				pearlAmountText.SetText(string.Format("{0} - {1}", rangeRewardItemData.minAmount, rangeRewardItemData.maxAmount));
				break;
			case RewardItemData.RewardType.Crystal:
				gemAmountText.SetText(string.Format("{0} - {1}", rangeRewardItemData.minAmount, rangeRewardItemData.maxAmount));
				break;
			case RewardItemData.RewardType.SkillPoint:
				genePointAmountText.SetText(string.Format("{0} - {1}", rangeRewardItemData.minAmount, rangeRewardItemData.maxAmount));
				break;
			}
		}
		if (MonoSingleton<EventsManager>.Instance.IsEventLoadedFromServer)
		{
			// The unlock requirement is known only once the event data is loaded; otherwise a
			// server connection error is shown instead.
			lockedText.SetText(string.Format(Language.Get("ui_textformat_unlockbyprogress"), eventByEventCode.eventData.unlockProgressRequirement.ToString()));
		}
		else
		{
			lockedText.SetLanguageText("ui_text_error_serverconnection");
		}
		// Dates are converted to UTC and shown month first.
		eventDateText.SetText(string.Format("{0} - {1}", eventByEventCode.startDate.ToUniversalTime().ToString("MM.dd.yyyy"), eventByEventCode.endDate.ToUniversalTime().ToString("MM.dd.yyyy")));
		progressText.SetText(string.Format("{0}/{1}", MonoSingleton<MissionManager>.Instance.FairyEventMission.CurrentProgress, MonoSingleton<MissionManager>.Instance.FairyEventMission.Target));
		// Measured against server time, so the value is negative once the event has ended.
		timeRemaining = eventByEventCode.endDate.Subtract(MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds;
		CreatureSkinData skinData = SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).GetSkinData("EASTER2018");
		specialCreatureSkinSprite.SetSprite(skinData.upgradeThumbnail);
		specialCreatureSkinNameText.SetText(Language.Get(skinData.nameKey, "SpecialCreatures"));
		UpdateTimeLeft();
		isUpdating = true;
	}

	private void Update()
	{
		if (isUpdating)
		{
			UpdateTimeLeft();
			// The check comes after the redraw, so the final frame shows "0:00:00" before updates
			// stop.
			if (timeRemaining <= 0.0)
			{
				isUpdating = false;
			}
			timeRemaining -= Time.deltaTime;
		}
	}

	private void UpdateTimeLeft()
	{
		string timeLeft = string.Empty;
		// Without server time sync a placeholder is shown, whatever timeRemaining holds.
		if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
		{
			timeLeft = "--:--:--";
		}
		else if (timeRemaining > 0.0)
		{
			timeLeft = DateTimeEx.SecondsToHourMinutesString(timeRemaining);
		}
		else
		{
			timeLeft = "0:00:00";
		}
		// The format wraps the time in the highlight colour code and then resets to white after
		// it.
		timeLeftText.SetText(string.Format("{0} {2}{1}{3}", Language.Get("ui_text_timeleft"), timeLeft, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
	}

	private void ToggleLocked(bool isLocked)
	{
		if (isLocked)
		{
			backgroundToggleSprite.IsEnabled = false;
			frameBackgrounds.SetColor(frameDisabledColor);
			closeButtonSprite.color = closeDisabledTintColor;
			// When locked, both claim and progress are hidden. When unlocked,
			// PrepareBeforeShowPopUp picks which one to show.
			claimButtonObject.SetActiveWithCheck(false);
			progressObject.SetActiveWithCheck(false);
			lockedObject.SetActiveWithCheck(true);
			return;
		}
		backgroundToggleSprite.IsEnabled = true;
		frameBackgrounds.SetColor(frameEnabledColor);
		closeButtonSprite.color = closeEnabledTintColor;
		lockedObject.SetActiveWithCheck(false);
	}
}
