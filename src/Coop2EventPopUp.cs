using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Milestone ladder for the co-op event. It has one row per target, a progress indicator between
/// rows and a countdown to the event's end.
/// </summary>
public class Coop2EventPopUp : PopUp
{
	/// <summary>
	/// Rows sit at y = (i + 1) × -270 - 105, so row 0 is at -375 and row 2 at -915.
	/// </summary>
	private const float ITEM_GAP = 270f;

	private const float OFFSET_Y = -105f;

	public tk2dTextMesh timeLeftText;

	public tk2dUIScrollableArea rewardsScrollableArea;

	public tk2dSlicedSprite backgroundLine;

	public tk2dSlicedSprite highlightLine;

	public Transform scrollableContentParent;

	public GameObject missionItemPrefab;

	public Transform currentProgressIndicatorTransform;

	public tk2dTextMesh currentProgressAmountText;

	public GameObject lockedObject;

	public tk2dTextMesh lockedText;

	private double timeRemaining;

	private bool isUpdating = true;

	private List<EventMissionItem> eventMissionItemList = new List<EventMissionItem>();

	private void Update()
	{
		if (isUpdating)
		{
			UpdateTimeLeft();
			if (timeRemaining <= 0.0)
			{
				isUpdating = false;
			}
			timeRemaining -= Time.deltaTime;
		}
	}

	public override bool Init()
	{
		if (base.Init())
		{
			MissionManager.Mission coop2EventMission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;
			// One row per target. The rewards array must be at least as long as targets.
			for (int i = 0; i < coop2EventMission.Data.targets.Length; i++)
			{
				GameObject missionItemObject = Object.Instantiate(missionItemPrefab);
				missionItemObject.transform.SetParent(scrollableContentParent);
				missionItemObject.transform.localPosition = new Vector3(480f, (i + 1) * -ITEM_GAP + OFFSET_Y, 0f);
				EventMissionItem missionItem = missionItemObject.GetComponent<EventMissionItem>();
				missionItem.Init(coop2EventMission.Data.rewards[i], (int)coop2EventMission.Data.targets[i], i);
				missionItem.OnClaimButtonClicked += MissionItemClaimButtonClickedHandler;
				eventMissionItemList.Add(missionItem);
			}
			backgroundLine.SetDimensionY(coop2EventMission.Data.targets.Length * ITEM_GAP);
			// One extra gap beyond the rows, to leave room below the last row.
			rewardsScrollableArea.ContentLength = (coop2EventMission.Data.targets.Length + 1) * ITEM_GAP;
			UpdateMission();
			return true;
		}
		return false;
	}

	private void MissionItemClaimButtonClickedHandler(EventMissionItem missionItem)
	{
		MissionManager.Mission coop2EventMission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;
		int rewardIndex = missionItem.RewardIndex;
		if (coop2EventMission.CurrentProgress >= (int)coop2EventMission.Data.targets[rewardIndex])
		{
			RewardData rewardData = MonoSingleton<RewardManager>.Instance.GiveReward(coop2EventMission.Rewards[rewardIndex]);
			if (rewardData != null)
			{
				if (rewardData.type == RewardItemData.RewardType.EventInstantChest)
				{
					// These reward types finish through the pop-up's callback. Every other type is
					// completed right away below.
					MonoSingleton<UIManager>.Instance.ShowEventInstantChestPopup(rewardData.amount, CompleteMission, rewardIndex);
				}
				else if (rewardData.type == RewardItemData.RewardType.Dynamic)
				{
					MonoSingleton<UIManager>.Instance.ShowDynamicRewardPopup(coop2EventMission.Rewards[rewardIndex] as SelectableRewardItemData, CompleteMission, rewardIndex);
				}
				else
				{
					switch (rewardData.type)
					{
					case RewardItemData.RewardType.Gem:
						MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(rewardData.amount, 50);
						break;
					case RewardItemData.RewardType.SkillPoint:
						MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, null, rewardData.amount);
						break;
					case RewardItemData.RewardType.Chest:
						MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, null, 0, 0, rewardData.amount);
						break;
					case RewardItemData.RewardType.Crystal:
					case RewardItemData.RewardType.AmethystCrystalSet:
					case RewardItemData.RewardType.EmeraldCrystalSet:
					case RewardItemData.RewardType.GarnetCrystalSet:
					{
						// Reads and then clears the newly acquired crystals so the next reward
						// does not show them again.
						List<CrystalData> newAcquiredCrystals = MonoSingleton<CrystalManager>.Instance.GetNewAcquiredCrystals();
						MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();
						MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, newAcquiredCrystals);
						break;
					}
					}
					CompleteMission(rewardIndex);
				}
			}
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		EventsManager.Event eventByEventCode = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("CNY2018_COOP2");
		if (eventByEventCode != null)
		{
			timeRemaining = eventByEventCode.endDate.Subtract(MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds;
			// Opening is logged as "Collected:00"; claims log 01, 02 and so on.
			AnalyticsManager.SendUniqueDesignEvent(eventByEventCode.eventCode, $"Events:{eventByEventCode.eventCode}:Collected:00");
		}
		if (MonoSingleton<EventsManager>.Instance.IsEventLoadedFromServer)
		{
			if (lockedObject != null)
			{
				lockedObject.SetActiveWithCheck(false);
			}
		}
		else if (lockedObject != null)
		{
			lockedObject.SetActiveWithCheck(true);
			lockedText.SetLanguageText("ui_text_error_serverconnection");
		}
		// Refreshes before scrolling and before the timer text so the view matches the current
		// progress.
		UpdateMission();
		ScrollToLatest();
		UpdateTimeLeft();
		isUpdating = true;
	}

	protected virtual void UpdateTimeLeft()
	{
		string text = string.Empty;
		if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
		{
			text = "--:--:--";
		}
		else if (timeRemaining > 0.0)
		{
			text = DateTimeEx.SecondsToHourMinutesString(timeRemaining);
		}
		else
		{
			text = "0:00:00";
		}
		timeLeftText.SetText($"{Language.Get("ui_text_timeleft")} {MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode()}{text}{Color.white.ToTk2dTextColorCode()}");
	}

	private void UpdateMission()
	{
		MissionManager.Mission coop2EventMission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;
		// Index of the last target reached, or -1 if none has been reached.
		int lastReachedIndex = -1;
		for (int i = 0; i < eventMissionItemList.Count; i++)
		{
			if (coop2EventMission.CurrentProgress < (int)coop2EventMission.Data.targets[i])
			{
				eventMissionItemList[i].SetStateNotAvailable();
				continue;
			}
			if (!coop2EventMission.RewardsClaimed[i])
			{
				eventMissionItemList[i].SetStateAvailable();
			}
			else
			{
				eventMissionItemList[i].SetStateClaimed();
			}
			lastReachedIndex = i;
		}
		float y = (lastReachedIndex + 1) * -ITEM_GAP + OFFSET_Y;
		// Between two targets the indicator is interpolated. For targets [100, 300] and progress
		// 200, y = -375 - 100/200 × 270 = -510. Once every target is reached it rests on the last
		// row.
		if (lastReachedIndex < eventMissionItemList.Count - 1)
		{
			float previousTarget = 0f;
			if (lastReachedIndex >= 0)
			{
				previousTarget = (int)coop2EventMission.Data.targets[lastReachedIndex];
			}
			y -= (float)(coop2EventMission.CurrentProgress - (int)previousTarget) / ((float)(int)coop2EventMission.Data.targets[lastReachedIndex + 1] - previousTarget) * ITEM_GAP;
		}
		currentProgressIndicatorTransform.SetLocalPositionY(y);
		// The highlight runs from the top to the indicator. At y = -510 its height is 510 - 105 =
		// 405.
		highlightLine.SetDimensionY(-y + OFFSET_Y);
		currentProgressAmountText.SetText(coop2EventMission.CurrentProgress.ToString());
	}

	private void CompleteMission(int rewardIndex)
	{
		MissionManager.Mission coop2EventMission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;
		coop2EventMission.Complete(rewardIndex);
		EventsManager.Event eventByEventCode = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("CNY2018_COOP2");
		if (eventByEventCode != null)
		{
			AnalyticsManager.SendDesignEvent($"Events:{eventByEventCode.eventCode}:Collected:{(rewardIndex + 1).ToString("D2")}");
		}
		// Saved after every claim so a claimed reward persists.
		MonoSingleton<GameManager>.Instance.SaveGame(true);
		UpdateMission();
	}

	private void ScrollToLatest()
	{
		MissionManager.Mission coop2EventMission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;
		int firstUnclaimedIndex = 0;
		// Finds the first unclaimed reward. If all are claimed, it scrolls to the top.
		for (int i = 0; i < coop2EventMission.RewardsClaimed.Length; i++)
		{
			if (!coop2EventMission.RewardsClaimed[i])
			{
				firstUnclaimedIndex = i;
				break;
			}
		}
		float scrollRange = rewardsScrollableArea.ContentLength - rewardsScrollableArea.VisibleAreaLength;
		float rowOffset = firstUnclaimedIndex * ITEM_GAP;
		// The scroll value is a fraction of the scrollable range, derived from the row offset.
		rewardsScrollableArea.Value = rowOffset / scrollRange;
	}
}
