using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the ended tournament's leaderboard, the player's prize and the tournament mission result,
/// and grants everything on claim.
/// </summary>
public class TournamentClaimOldPopUp : PopUp
{
	/// <summary>
	/// Fixed number of leaderboard rows; the pool is built once in Init and reused on every
	/// refresh.
	/// </summary>
	private const int LEADERBOARD_MAX_ITEMS = 11;

	[Header("Leaderboard")]
	public GameObject leaderboardContainer;

	public Transform leaderboardItemContainer;

	public GameObject leaderboardItemPrefab;

	public GameObject ellipsisObject;

	[Header("Result")]
	public GameObject resultContainer;

	public TournamentPrizeItem rewardPrizeItem;

	public tk2dTextMesh resultProgressText;

	public SpriteButton claimRewardButton;

	public tk2dTextMesh claimRewardButtonText;

	public SpriteButton shareButton;

	[Header("Mission")]
	public GameObject missionContainer;

	public tk2dBaseSprite missionIconSprite;

	public tk2dUIProgressBar missionProgressBar;

	public tk2dTextMesh missionProgressText;

	public tk2dTextMesh missionRewardAmountText;

	public ToggleSprite missionProgressBarToggleSprite;

	public tk2dTextMesh missionCompleteText;

	public IconText missionRewardIconText;

	public GameObject missionInProgressGroup;

	public GameObject missionCompleteRewardGroup;

	private TournamentLeaderboardItem[] leaderboardItems;

	public override bool Init()
	{
		if (base.Init())
		{
			claimRewardButton.OnClick += ClaimRewardButtonClickHandler;
			shareButton.OnClick += ShareButtonClickHandler;
			CreateLeaderboardItems();
			// Prize texts are reset with -1 until UpdateReward fills them in from the player's
			// ranking.
			if (MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId)
			{
				rewardPrizeItem.UpdateRankText(-1, -1);
				rewardPrizeItem.UpdateTrophyText(-1);
				rewardPrizeItem.UpdateGemText(-1);
				rewardPrizeItem.UpdateCrystalText(-1);
				rewardPrizeItem.UpdateSkillPointText(-1);
			}
			MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += PollingHelperOneSecondIntervalHandler;
			MonoSingleton<TournamentManager>.Instance.OnRankingUpdated += TournamentManagerRankingUpdatedHandler;
			return true;
		}
		return false;
	}

	private void ShareButtonClickHandler()
	{
		if (!MonoSingleton<TournamentManager>.Instance.RankingsList.HasIndex(MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex))
		{
			return;
		}
		TournamentManager.TournamentRankingData tournamentRankingData = MonoSingleton<TournamentManager>.Instance.RankingsList[MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex];
		MonoSingleton<GameManager>.Instance.ShareFacebookTournamentResult(tournamentRankingData.rank, tournamentRankingData.progress);
	}

	private void ClaimRewardButtonClickHandler()
	{
		ClaimReward();
	}

	private void PollingHelperOneSecondIntervalHandler()
	{
		// The handler stays subscribed while the pop-up is hidden, so it does nothing unless the
		// pop-up is active.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		// The end check runs only once server time is synced and the end time is known; otherwise
		// HasTournamentEnded cannot be judged.
		if (MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId && MonoSingleton<TimeManager>.Instance.IsServerTimeSync && MonoSingleton<TournamentManager>.Instance.HasValueForTournamentEndTime && MonoSingleton<TournamentManager>.Instance.HasTournamentEnded)
		{
			resultContainer.SetActiveWithCheck(true);
			UpdateReward();
		}
		// Within a second, this overrides the disabled state set by UpdateLeaderboard. The claim
		// button comes back only when no retrieve or upload is running.
		if (MonoSingleton<TournamentManager>.Instance.IsRetrieveInProgress || MonoSingleton<TournamentManager>.Instance.IsUploadInProgress)
		{
			claimRewardButton.IsEnabled = false;
			claimRewardButtonText.SetText(Language.Get("ui_popup_tournament_buttontext_updating", "Game"));
		}
		else
		{
			claimRewardButton.IsEnabled = true;
			claimRewardButtonText.SetText(Language.Get("ui_popup_tournament_buttontext_claimreward", "Game"));
		}
	}

	private void TournamentManagerRankingUpdatedHandler()
	{
		if (MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId)
		{
			UpdateLeaderboard();
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		if (MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId)
		{
			ShowLeaderboard();
		}
	}

	private void ShowLeaderboard()
	{
		UpdateLeaderboard(true);
		leaderboardContainer.SetActiveWithCheck(true);
		MissionManager.Mission tournamentMission = MonoSingleton<MissionManager>.Instance.TournamentMission;
		if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync && MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId && MonoSingleton<TournamentManager>.Instance.HasValueForTournamentEndTime && MonoSingleton<TournamentManager>.Instance.HasTournamentEnded)
		{
			resultContainer.SetActiveWithCheck(true);
			UpdateReward();
			if (tournamentMission != null)
			{
				TournamentMissionData tournamentMissionData = (TournamentMissionData)tournamentMission.Data;
				if (tournamentMission.IsTargetComplete)
				{
					// Shown as "0" when the mission carries no skill point reward.
					string skillPointRewardText = "0";
					foreach (RewardItemData rewardItem in tournamentMission.Rewards)
					{
						if (rewardItem.type == RewardItemData.RewardType.SkillPoint)
						{
							skillPointRewardText = rewardItem.GetRewardAmount().ToString();
						}
					}
					// {2} and {3} wrap the amount in the highlight colour, then switch back to
					// white for the label.
					missionRewardIconText.SetText("{2}{0}{3} {1}".FormatWith(skillPointRewardText, Language.Get("ui_text_skillpoint", "Game"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
					missionCompleteText.SetText(Language.Get("ui_popup_achievements_completed", "Game"));
					missionInProgressGroup.SetActiveWithCheck(false);
					missionCompleteRewardGroup.SetActiveWithCheck(true);
				}
				else
				{
					// The tournament has ended without the target being reached, so progress is
					// shown next to a "failed" label.
					missionProgressBar.Value = tournamentMission.ProgressRatio;
					missionProgressText.SetText(tournamentMissionData.descriptionKey.GetText().FormatWith("{0} / {1}".FormatWith(tournamentMission.CurrentProgress, tournamentMission.Target)));
					missionIconSprite.SetSprite(tournamentMissionData.icon);
					missionProgressBarToggleSprite.IsEnabled = false;
					foreach (RewardItemData rewardItem2 in tournamentMission.Rewards)
					{
						if (rewardItem2.type == RewardItemData.RewardType.SkillPoint)
						{
							missionRewardAmountText.SetText("{0}".FormatWith(rewardItem2.GetRewardAmount()));
						}
					}
					missionCompleteText.SetText(Language.Get("ui_text_failed", "Game"));
					missionInProgressGroup.SetActiveWithCheck(true);
					missionCompleteRewardGroup.SetActiveWithCheck(false);
				}
				missionCompleteText.gameObject.SetActiveWithCheck(true);
				missionContainer.SetActiveWithCheck(true);
			}
			else
			{
				missionContainer.SetActiveWithCheck(false);
			}
		}
	}

	private void CreateLeaderboardItems()
	{
		leaderboardItemContainer.ClearChildren();
		leaderboardItems = new TournamentLeaderboardItem[LEADERBOARD_MAX_ITEMS];
		for (int i = 0; i < leaderboardItems.Length; i++)
		{
			GameObject itemObject = Object.Instantiate(leaderboardItemPrefab);
			itemObject.SetActiveWithCheck(true);
			itemObject.transform.SetParent(leaderboardItemContainer);
			leaderboardItems[i] = itemObject.GetComponent<TournamentLeaderboardItem>();
		}
	}

	private void ForceUpdateLeaderboard()
	{
		UpdateLeaderboard(true);
	}

	private void UpdateLeaderboard(bool isForceUpdate = false)
	{
		// Refetches when forced, when the ranking was never fetched, or when the last fetch is
		// more than 2 minutes old in server time. Otherwise the cached ranking is drawn.
		if (isForceUpdate || !MonoSingleton<TournamentManager>.Instance.LastRankingUpdateTime.HasValue || MonoSingleton<TournamentManager>.Instance.LastRankingUpdateTime.Value.AddMinutes(2.0).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0)
		{
			claimRewardButton.IsEnabled = false;
			claimRewardButtonText.SetText(Language.Get("ui_popup_tournament_buttontext_updating", "Game"));
			// Pending progress is uploaded first so the ranking fetched afterwards includes it.
			if (!MonoSingleton<TournamentManager>.Instance.HasPlayerTournamentEnded && MonoSingleton<TournamentManager>.Instance.HasPendingUploadProgress)
			{
				MonoSingleton<TournamentManager>.Instance.RetryUpdateTournamentRoomPlayer(MonoSingleton<TournamentManager>.Instance.TournamentRoomId, PlayerSystem.Instance.Name, PlayerSystem.Instance.PrestigeCount, delegate(TournamentManager.ServerResult serverResult)
				{
					if (serverResult == TournamentManager.ServerResult.SUCCESS)
					{
						MonoSingleton<TournamentManager>.Instance.RetrieveTournamentRoomPlayersRanking(MonoSingleton<TournamentManager>.Instance.TournamentRoomId);
					}
					else if (serverResult == TournamentManager.ServerResult.UPLOAD_IN_PROGRESS)
					{
						// If another upload is still running, the whole refresh is retried once
						// that upload finishes.
						MonoSingleton<TournamentManager>.Instance.WaitForUploadInProgress(ForceUpdateLeaderboard);
					}
					else if (serverResult == TournamentManager.ServerResult.NO_INTERNET)
					{
						MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
					}
				});
			}
			else
			{
				MonoSingleton<TournamentManager>.Instance.RetrieveTournamentRoomPlayersRanking(MonoSingleton<TournamentManager>.Instance.TournamentRoomId, delegate(TournamentManager.ServerResult result)
				{
					if (result == TournamentManager.ServerResult.SUCCESS)
					{
						UpdateReward();
					}
				});
			}
			// Nothing is drawn on this path; rows are drawn by a later call that passes the
			// freshness check.
			return;
		}
		ellipsisObject.SetActiveWithCheck(false);
		// The player is within the first nine ranks, so the top rankings fill the rows directly
		// and rows beyond the list are hidden.
		if (MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex < 9)
		{
			for (int i = 0; i < LEADERBOARD_MAX_ITEMS; i++)
			{
				if (MonoSingleton<TournamentManager>.Instance.RankingsList.HasIndex(i))
				{
					// Rows are stacked 75 units apart, going downward.
					leaderboardItems[i].transform.localPosition = new Vector3(0f, i * -75, 0f);
					leaderboardItems[i].gameObject.SetActiveWithCheck(true);
					leaderboardItems[i].UpdateItem(MonoSingleton<TournamentManager>.Instance.RankingsList[i]);
				}
				else
				{
					leaderboardItems[i].gameObject.SetActiveWithCheck(false);
				}
			}
			return;
		}
		// Split layout: top rankings first, then one ellipsis slot, then the rankings around the
		// player at the bottom. Example: with 3 adjacent entries, rows 0–6 show ranks 0–6, row 7
		// is the ellipsis and rows 8–10 show adjacent[0..2].
		for (int j = 0; j < LEADERBOARD_MAX_ITEMS; j++)
		{
			if (LEADERBOARD_MAX_ITEMS - MonoSingleton<TournamentManager>.Instance.AdjacentRankingList.Count - 1 > j)
			{
				leaderboardItems[j].transform.localPosition = new Vector3(0f, j * -75, 0f);
				leaderboardItems[j].gameObject.SetActiveWithCheck(true);
				leaderboardItems[j].UpdateItem(MonoSingleton<TournamentManager>.Instance.RankingsList[j]);
			}
			else if (LEADERBOARD_MAX_ITEMS - MonoSingleton<TournamentManager>.Instance.AdjacentRankingList.Count - 1 == j)
			{
				leaderboardItems[j].gameObject.SetActiveWithCheck(false);
				// The ellipsis is placed in world space using the container's y and z, with x
				// fixed at 0.
				ellipsisObject.transform.position = new Vector3(0f, leaderboardItemContainer.position.y + j * -75f, leaderboardItemContainer.position.z);
				ellipsisObject.SetActiveWithCheck(true);
			}
			else
			{
				leaderboardItems[j].transform.localPosition = new Vector3(0f, j * -75, 0f);
				leaderboardItems[j].gameObject.SetActiveWithCheck(true);
				leaderboardItems[j].UpdateItem(MonoSingleton<TournamentManager>.Instance.AdjacentRankingList[j - (LEADERBOARD_MAX_ITEMS - MonoSingleton<TournamentManager>.Instance.AdjacentRankingList.Count)]);
			}
		}
	}

	private void UpdateReward()
	{
		// Nothing is updated unless the player's index is inside the rankings list.
		if (MonoSingleton<TournamentManager>.Instance.RankingsList.HasIndex(MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex))
		{
			TournamentManager.TournamentRankingData tournamentRankingData = MonoSingleton<TournamentManager>.Instance.RankingsList[MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex];
			TournamentPrizeSettings prizeSetting = MonoSingleton<TournamentManager>.Instance.GetPrizeSetting(MonoSingleton<TournamentManager>.Instance.PlayerTier, tournamentRankingData.rank);
			rewardPrizeItem.UpdateRankText(tournamentRankingData.rank, tournamentRankingData.rank);
			rewardPrizeItem.UpdateGemText((int)prizeSetting.gemRewardAmount);
			rewardPrizeItem.UpdateCrystalText((int)prizeSetting.crystalRewardAmount);
			rewardPrizeItem.UpdateSkillPointText((int)prizeSetting.skillPointRewardAmount);
			resultProgressText.SetText("{0}m".FormatWith(tournamentRankingData.progress));
		}
	}

	/// <summary>
	/// Grants the gem, crystal and skill point prize plus the mission's skill points if it was
	/// completed, then resets the tournament. All amounts are read before the reset.
	/// </summary>
	private void ClaimReward()
	{
		if (!MonoSingleton<TournamentManager>.Instance.RankingsList.HasIndex(MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex))
		{
			return;
		}
		TournamentManager.TournamentRankingData tournamentRankingData = MonoSingleton<TournamentManager>.Instance.RankingsList[MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex];
		TournamentPrizeSettings prizeSetting = MonoSingleton<TournamentManager>.Instance.GetPrizeSetting(MonoSingleton<TournamentManager>.Instance.PlayerTier, tournamentRankingData.rank);
		PlayerSystem.Instance.AddGems((int)prizeSetting.gemRewardAmount);
		List<CrystalData> crystals = new List<CrystalData>();
		// One random new crystal is acquired per prize count; they are collected for the reward
		// effect.
		for (int i = 0; i < (int)prizeSetting.crystalRewardAmount; i++)
		{
			CrystalData randomNewCrystal = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
			MonoSingleton<CrystalManager>.Instance.AcquireCrystal(randomNewCrystal);
			crystals.Add(randomNewCrystal);
		}
		int missionSkillPoints = 0;
		MissionManager.Mission tournamentMission = MonoSingleton<MissionManager>.Instance.TournamentMission;
		if (tournamentMission != null)
		{
			if (tournamentMission.IsTargetComplete)
			{
				foreach (RewardItemData rewardItem in tournamentMission.Rewards)
				{
					if (rewardItem.type == RewardItemData.RewardType.SkillPoint)
					{
						missionSkillPoints += rewardItem.GetRewardAmount();
					}
				}
			}
			// The mission is removed whether or not it was completed.
			MonoSingleton<MissionManager>.Instance.RemoveTournamentMission();
		}
		// Example: a prize of 10 skill points plus a mission reward of 5 adds and records 15.
		MonoSingleton<SkillManager>.Instance.AddSkillPoints((int)prizeSetting.skillPointRewardAmount + missionSkillPoints);
		MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, (int)prizeSetting.skillPointRewardAmount + missionSkillPoints);
		MonoSingleton<TournamentManager>.Instance.ResetTournament();
		HidePopUp();
		MonoSingleton<UIManager>.Instance.ShowReceiveTournamentRewardEffect((int)prizeSetting.gemRewardAmount, 50, crystals, (int)prizeSetting.skillPointRewardAmount + missionSkillPoints);
	}
}
