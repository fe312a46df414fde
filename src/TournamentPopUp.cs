/*
 * Drives the tournament popup, which has two top-level views. Players without a tournament room
 * see the join view, with a countdown to when joining opens or closes. Players with a room see the
 * leaderboard view, which switches between current ranking and final result once the tournament
 * has ended. Init wires the buttons, builds a pool of leaderboard rows and subscribes to a
 * one-second tick and to the manager's ranking-updated event. Those two handlers keep countdowns,
 * the leaderboard and the claim button current while the popup is active. Every piece of
 * tournament state is read from the TournamentManager, TimeManager and MissionManager singletons,
 * and nothing is cached here except the row pool and one flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TournamentPopUp : PopUp
{
	private const int LEADERBOARD_MAX_ITEMS = 9;

	[Header("Join")] public GameObject joinContainer;

	public TournamentPrizeItem[] joinPrizeItems;

	public tk2dTextMesh timeLeftToJoinText;

	public GameObject joinEndTimeLabelObject;

	public GameObject joinStartTimeLabelObject;

	public SpriteButton joinButton;

	public SpriteButton showPrizeListButton;

	[Header("PrizeList")] public GameObject prizeContainer;

	public TournamentPrizeItem[] prizeItems;

	public SpriteButton prizeListBackButton;

	[Header("Leaderboard")] public GameObject leaderboardContainer;

	public Transform leaderboardItemContainer;

	public GameObject leaderboardItemPrefab;

	public GameObject ellipsisObject;

	[Header("CurrentRanking")] public GameObject currentRankingContainer;

	public SpriteButton showPrizeListButton2;

	public TournamentPrizeItem currentRankingPrizeItem;

	public TournamentPrizeItem nextRankingPrizeItem;

	public tk2dTextMesh timeUntilEndLabel;

	public tk2dTextMesh timeUntilEndText;

	public SpriteButton continueButton;

	public tk2dTextMesh lastUpdatedText;

	public SpriteButton leaveButton;

	[Header("Result")] public GameObject resultContainer;

	public TournamentPrizeItem rewardPrizeItem;

	public tk2dTextMesh resultProgressText;

	public SpriteButton claimRewardButton;

	public tk2dTextMesh claimRewardButtonText;

	public SpriteButton shareButton;

	[Header("Mission")] public GameObject missionContainer;

	public tk2dBaseSprite missionIconSprite;

	public tk2dUIProgressBar missionProgressBar;

	public tk2dTextMesh missionProgressText;

	public tk2dTextMesh missionRewardAmountText;

	public ToggleSprite missionProgressBarToggleSprite;

	public tk2dTextMesh missionCompleteText;

	public IconText missionRewardIconText;

	public GameObject missionInProgressGroup;

	public GameObject missionCompleteRewardGroup;

	[Header("League Info")] public tk2dBaseSprite[] tierIcons;

	public tk2dTextMesh[] tierNameTexts;

	public tk2dTextMesh[] trophiesTexts;

	public SpriteButton[] tierInfoButtons;

	/// <summary>
	/// Pool of nine rows, created once in CreateLeaderboardItems and only repositioned, shown,
	/// hidden or refilled afterwards.
	/// </summary>
	private TournamentLeaderboardItem[] leaderboardItems;

	/// <summary>
	/// Limits the internet-required popup to one showing per opening of this popup. It is set by
	/// the fetch and join-time callbacks and cleared in PrepareBeforeShowPopUp.
	/// </summary>
	private bool hasShownOnceThisTime;

	/// <summary>
	/// Does the one-time setup only when base.Init succeeds, and returns the same result so callers
	/// can tell whether setup ran.
	/// </summary>
	public override bool Init()
	{
		if (base.Init())
		{
			UpdatePrizeItems();
			joinButton.OnClick += JoinButtonClickHandler;
			showPrizeListButton.OnClick += ShowPrizeListButtonClickHandler;
			prizeListBackButton.OnClick += PrizeListBackButtonClickHandler;
			showPrizeListButton2.OnClick += ShowPrizeListButtonClickHandler;
			continueButton.OnClick += ContinueButtonClickHandler;
			leaveButton.OnClick += LeaveButtonClickHandler;
			claimRewardButton.OnClick += ClaimRewardButtonClickHandler;
			shareButton.OnClick += ShareButtonClickHandler;
			for (int i = 0; i < tierInfoButtons.Length; i++)
			{
				tierInfoButtons[i].OnClick += TierInfoButtonClickHandler;
			}
			CreateLeaderboardItems();
			// When a room already exists, the three ranking prize items get -1 in every field.
			// They keep that value until UpdateLeaderboard or UpdateReward fills them with real
			// prize data.
			if (MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId)
			{
				currentRankingPrizeItem.UpdateRankText(-1, -1);
				currentRankingPrizeItem.UpdateTrophyText(-1);
				currentRankingPrizeItem.UpdateGemText(-1);
				currentRankingPrizeItem.UpdateCrystalText(-1);
				currentRankingPrizeItem.UpdateSkillPointText(-1);
				nextRankingPrizeItem.UpdateRankText(-1, -1);
				nextRankingPrizeItem.UpdateTrophyText(-1);
				nextRankingPrizeItem.UpdateGemText(-1);
				nextRankingPrizeItem.UpdateCrystalText(-1);
				nextRankingPrizeItem.UpdateSkillPointText(-1);
				rewardPrizeItem.UpdateRankText(-1, -1);
				rewardPrizeItem.UpdateTrophyText(-1);
				rewardPrizeItem.UpdateGemText(-1);
				rewardPrizeItem.UpdateCrystalText(-1);
				rewardPrizeItem.UpdateSkillPointText(-1);
			}
			// These subscriptions are what keep the popup live. The tick drives countdowns and
			// periodic refetches, and the ranking event redraws the leaderboard.
			MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += PollingHelperOneSecondIntervalHandler;
			MonoSingleton<TournamentManager>.Instance.OnRankingUpdated += TournamentManagerRankingUpdatedHandler;
			return true;
		}
		return false;
	}

	private void TierInfoButtonClickHandler()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_TIER_INFO);
	}

	private void LeaveButtonClickHandler()
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_LEAVE_CONFIRM);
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

	private void ContinueButtonClickHandler()
	{
		HidePopUp();
	}

	/// <summary>
	/// Runs every second but does nothing while the popup object is inactive. Inside a room it
	/// refreshes the end countdown and switches between the result and current-ranking containers.
	/// Outside a room it only refreshes the join countdown.
	/// </summary>
	private void PollingHelperOneSecondIntervalHandler()
	{
		if (base.gameObject.activeSelf)
		{
			if (MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId)
			{
				UpdateTournamentEndTime();
				// The tournament counts as over only when server time is synced, the end time is
				// known and the manager reports it has ended. The same test is used in
				// ShowLeaderboard.
				if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync && MonoSingleton<TournamentManager>.Instance.HasValueForTournamentEndTime && MonoSingleton<TournamentManager>.Instance.HasTournamentEnded)
				{
					resultContainer.SetActiveWithCheck(true);
					currentRankingContainer.SetActiveWithCheck(false);
					UpdateReward();
				}
				else
				{
					currentRankingContainer.SetActiveWithCheck(true);
					resultContainer.SetActiveWithCheck(false);
					UpdateLastUpdatedTime();
					// Refetches only when online and synced, and only when there has been no
					// update yet or the last one is more than two minutes old. Example: last
					// update 10:00:00, server time 10:02:01. Adding two minutes gives 10:02:00,
					// which is earlier than 10:02:01, so a refetch starts.
					if (NetworkUtils.IsConnectionReachable() && MonoSingleton<TimeManager>.Instance.IsServerTimeSync && (!MonoSingleton<TournamentManager>.Instance.LastRankingUpdateTime.HasValue || MonoSingleton<TournamentManager>.Instance.LastRankingUpdateTime.Value.AddMinutes(2.0).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0))
					{
						UpdateLeaderboard();
					}
				}
			}
			else
			{
				UpdateTournamentJoinEndTime();
			}
			// Runs on every tick regardless of branch. It re-enables the claim button once neither
			// a retrieve nor an upload is in progress, undoing the disable set when
			// UpdateLeaderboard starts a fetch.
			if (MonoSingleton<TournamentManager>.Instance.IsRetrieveInProgress || MonoSingleton<TournamentManager>.Instance.IsUploadInProgress)
			{
				claimRewardButton.IsEnabled = false;
				claimRewardButtonText.SetText(Language.Get("ui_popup_tournament_buttontext_updating"));
			}
			else
			{
				claimRewardButton.IsEnabled = true;
				claimRewardButtonText.SetText(Language.Get("ui_popup_tournament_buttontext_claimreward"));
			}
		}
	}

	/// <summary>
	/// Called without force. When the last ranking time is recent, UpdateLeaderboard skips fetching
	/// and redraws the rows and prize items from the fresh data. When it is stale, a new fetch
	/// starts instead.
	/// </summary>
	private void TournamentManagerRankingUpdatedHandler()
	{
		if (MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId)
		{
			UpdateLeaderboard();
		}
	}

	private void ShowPrizeListButtonClickHandler()
	{
		ShowPrizeList();
	}

	private void PrizeListBackButtonClickHandler()
	{
		HidePrizeList();
	}

	private void JoinButtonClickHandler()
	{
		// Joining is allowed only while the join end time is still later than server time;
		// otherwise the click does nothing. This popup is hidden before the prestige popup opens.
		if (MonoSingleton<TournamentManager>.Instance.TournamentJoinEndTime.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) > 0)
		{
			HidePopUp();
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_PRESTIGE);
		}
	}

	/// <summary>
	/// Picks the view each time the popup is about to show. The prize list always starts hidden,
	/// and the leave button is disabled only for players whose status is Left.
	/// </summary>
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		UpdateTierInfo();
		if (MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId)
		{
			ShowLeaderboard();
			HidePrizeList();
		}
		else
		{
			ShowJoinTournament();
			HidePrizeList();
		}
		if (MonoSingleton<TournamentManager>.Instance.CurrentPlayerStatus == TournamentManager.PlayerStatus.Left)
		{
			leaveButton.IsEnabled = false;
		}
		else
		{
			leaveButton.IsEnabled = true;
		}
		// Lets the internet-required popup appear again once during this new showing.
		hasShownOnceThisTime = false;
	}

	public override void ShowPopUp(bool isSilent = false)
	{
		base.ShowPopUp(isSilent);
	}

	/// <summary>
	/// Hides every room-related container so that only the join view remains, then fills the join
	/// countdown straight away instead of waiting for the first tick.
	/// </summary>
	private void ShowJoinTournament()
	{
		joinContainer.SetActiveWithCheck(true);
		leaderboardContainer.SetActiveWithCheck(false);
		currentRankingContainer.SetActiveWithCheck(false);
		resultContainer.SetActiveWithCheck(false);
		missionContainer.SetActiveWithCheck(false);
		UpdateTournamentJoinEndTime();
		// When the current tier is lower than the default tier, the tier-update popup is opened on
		// top of this one.
		if (MonoSingleton<TournamentManager>.Instance.GetCurrentTierSettings().tier < MonoSingleton<TournamentManager>.Instance.GetDefaultTierSettings().tier)
		{
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_TIER_UPDATE);
		}
	}

	/// <summary>
	/// Starts a forced ranking fetch, then builds either the result view with the final mission
	/// outcome or the current-ranking view with the mission in progress. The mission panel has
	/// three looks: completed with reward, failed, or in progress with a counter.
	/// </summary>
	private void ShowLeaderboard()
	{
		UpdateLeaderboard(true);
		leaderboardContainer.SetActiveWithCheck(true);
		joinContainer.SetActiveWithCheck(false);
		MissionManager.Mission tournamentMission = MonoSingleton<MissionManager>.Instance.TournamentMission;
		if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync && MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId && MonoSingleton<TournamentManager>.Instance.HasValueForTournamentEndTime && MonoSingleton<TournamentManager>.Instance.HasTournamentEnded)
		{
			resultContainer.SetActiveWithCheck(true);
			currentRankingContainer.SetActiveWithCheck(false);
			UpdateReward();
			if (tournamentMission != null)
			{
				// The cast requires the tournament mission's Data to be a TournamentMissionData.
				TournamentMissionData tournamentMissionData = (TournamentMissionData)tournamentMission.Data;
				if (tournamentMission.IsTargetComplete)
				{
					// Shows "0" when the mission has no skill-point reward. If several rewards are
					// skill points, the last one found is shown.
					string skillPointRewardText = "0";
					for (int i = 0; i < tournamentMission.Rewards.Length; i++)
					{
						if (tournamentMission.Rewards[i].type == RewardItemData.RewardType.SkillPoint)
						{
							skillPointRewardText = tournamentMission.Rewards[i].GetRewardAmount().ToString();
						}
					}
					// Format slots are {2} the highlight color code, {0} the amount, {3} the white
					// color code and {1} the localized label. For an amount of 5 the result is the
					// highlight code, "5", the white code, then a space and the skill point label.
					missionRewardIconText.SetText(string.Format("{2}{0}{3} {1}", skillPointRewardText, Language.Get("ui_text_skillpoint"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
					missionCompleteText.SetText(Language.Get("ui_popup_achievements_completed"));
					missionInProgressGroup.SetActiveWithCheck(false);
					missionCompleteRewardGroup.SetActiveWithCheck(true);
				}
				else
				{
					missionProgressBar.Value = tournamentMission.ProgressRatio;
					// The inner format builds a counter such as "3 / 10", which fills the
					// placeholder in the mission's localized description.
					missionProgressText.SetText(string.Format(tournamentMissionData.descriptionKey.GetText(), string.Format("{0} / {1}", tournamentMission.CurrentProgress, tournamentMission.Target)));
					missionIconSprite.SetSprite(tournamentMissionData.icon);
					// Both end states (failed here, and completed in the other branch) disable the
					// progress-bar toggle sprite. Only the in-progress state below enables it.
					missionProgressBarToggleSprite.IsEnabled = false;
					for (int j = 0; j < tournamentMission.Rewards.Length; j++)
					{
						if (tournamentMission.Rewards[j].type == RewardItemData.RewardType.SkillPoint)
						{
							missionRewardAmountText.SetText(tournamentMission.Rewards[j].GetRewardAmount().ToString());
						}
					}
					// The tournament is over and the target was not reached, so the mission is
					// shown as failed.
					missionCompleteText.SetText(Language.Get("ui_text_failed"));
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
		else
		{
			currentRankingContainer.SetActiveWithCheck(true);
			resultContainer.SetActiveWithCheck(false);
			// While the tournament is running, a missing mission is created for the current
			// tournament date and then read again so the code below has one.
			if (tournamentMission == null)
			{
				MonoSingleton<MissionManager>.Instance.CreateTournamentMission(MonoSingleton<TournamentManager>.Instance.TournamentDate);
				tournamentMission = MonoSingleton<MissionManager>.Instance.TournamentMission;
			}
			TournamentMissionData tournamentMissionData = (TournamentMissionData)tournamentMission.Data;
			missionProgressBar.Value = tournamentMission.ProgressRatio;
			// The player's own run has ended but the whole tournament has not. The mission
			// therefore gets the same completed-or-failed display as the result view, and the
			// return skips the in-progress setup.
			if (MonoSingleton<TournamentManager>.Instance.HasPlayerTournamentEnded)
			{
				if (tournamentMission.IsTargetComplete)
				{
					string skillPointRewardText = "0";
					for (int k = 0; k < tournamentMission.Rewards.Length; k++)
					{
						if (tournamentMission.Rewards[k].type == RewardItemData.RewardType.SkillPoint)
						{
							skillPointRewardText = tournamentMission.Rewards[k].GetRewardAmount().ToString();
						}
					}
					missionRewardIconText.SetText(string.Format("{2}{0}{3} {1}", skillPointRewardText, Language.Get("ui_text_skillpoint"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
					missionCompleteText.SetText(Language.Get("ui_popup_achievements_completed"));
					missionInProgressGroup.SetActiveWithCheck(false);
					missionCompleteRewardGroup.SetActiveWithCheck(true);
				}
				else
				{
					missionProgressBar.Value = tournamentMission.ProgressRatio;
					missionProgressText.SetText(string.Format(tournamentMissionData.descriptionKey.GetText(), string.Format("{0} / {1}", tournamentMission.CurrentProgress, tournamentMission.Target)));
					missionIconSprite.SetSprite(tournamentMissionData.icon);
					missionProgressBarToggleSprite.IsEnabled = false;
					for (int l = 0; l < tournamentMission.Rewards.Length; l++)
					{
						if (tournamentMission.Rewards[l].type == RewardItemData.RewardType.SkillPoint)
						{
							missionRewardAmountText.SetText(tournamentMission.Rewards[l].GetRewardAmount().ToString());
						}
					}
					missionCompleteText.SetText(Language.Get("ui_text_failed"));
					missionInProgressGroup.SetActiveWithCheck(true);
					missionCompleteRewardGroup.SetActiveWithCheck(false);
				}
				missionCompleteText.gameObject.SetActiveWithCheck(true);
				missionContainer.SetActiveWithCheck(true);
				return;
			}
			// In-progress display: the counter text is replaced by the completed text once the
			// target is met, while the bar, icon and reward amount stay visible.
			if (tournamentMission.IsTargetComplete)
			{
				missionProgressText.SetText(Language.Get("ui_popup_achievements_completed"));
			}
			else
			{
				missionProgressText.SetText(string.Format(tournamentMissionData.descriptionKey.GetText(), string.Format("{0} / {1}", tournamentMission.CurrentProgress, tournamentMission.Target)));
			}
			missionIconSprite.SetSprite(tournamentMissionData.icon);
			missionProgressBarToggleSprite.IsEnabled = true;
			for (int m = 0; m < tournamentMission.Rewards.Length; m++)
			{
				if (tournamentMission.Rewards[m].type == RewardItemData.RewardType.SkillPoint)
				{
					missionRewardAmountText.SetText(tournamentMission.Rewards[m].GetRewardAmount().ToString());
				}
			}
			missionCompleteText.gameObject.SetActiveWithCheck(false);
			missionInProgressGroup.SetActiveWithCheck(true);
			missionCompleteRewardGroup.SetActiveWithCheck(false);
			missionContainer.SetActiveWithCheck(true);
		}
	}

	private void ShowPrizeList()
	{
		prizeContainer.SetActiveWithCheck(true);
	}

	private void HidePrizeList()
	{
		prizeContainer.SetActiveWithCheck(false);
	}

	/// <summary>
	/// Clears any existing children, then builds nine rows from the prefab under the container. Row
	/// positions are set later, each time UpdateLeaderboard draws.
	/// </summary>
	private void CreateLeaderboardItems()
	{
		leaderboardItemContainer.ClearChildren();
		leaderboardItems = new TournamentLeaderboardItem[LEADERBOARD_MAX_ITEMS];
		for (int i = 0; i < leaderboardItems.Length; i++)
		{
			GameObject itemObject = UnityEngine.Object.Instantiate(leaderboardItemPrefab);
			itemObject.SetActiveWithCheck(true);
			itemObject.transform.SetParent(leaderboardItemContainer);
			leaderboardItems[i] = itemObject.GetComponent<TournamentLeaderboardItem>();
		}
	}

	/// <summary>
	/// Parameterless wrapper passed to WaitForUploadInProgress, so the retry after a blocked upload
	/// always forces a fresh fetch.
	/// </summary>
	private void ForceUpdateLeaderboard()
	{
		UpdateLeaderboard(true);
	}

	/// <summary>
	/// Has two modes. When forced or when the last ranking time is stale, it starts a fetch and
	/// returns without drawing. Otherwise it draws the rows and the current and next prize brackets
	/// from the manager's lists. Since the tick and forced calls only arrive when a fetch is due,
	/// the draw mode is reached here through the ranking-updated handler.
	/// </summary>
	private void UpdateLeaderboard(bool isForceUpdate = false)
	{
		UpdateLastUpdatedTime();
		if (isForceUpdate || (!MonoSingleton<TournamentManager>.Instance.LastRankingUpdateTime.HasValue || MonoSingleton<TournamentManager>.Instance.LastRankingUpdateTime.Value.AddMinutes(2.0).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0))
		{
			// Disables the claim button during the fetch. The tick handler re-enables it once the
			// manager reports no retrieve or upload in progress.
			claimRewardButton.IsEnabled = false;
			claimRewardButtonText.SetText(Language.Get("ui_popup_tournament_buttontext_updating"));
			// If the player's run is still going and progress is waiting to be uploaded, the
			// upload is retried first, and the ranking is retrieved only after it succeeds.
			// Otherwise the ranking is retrieved directly.
			if (!MonoSingleton<TournamentManager>.Instance.HasPlayerTournamentEnded && MonoSingleton<TournamentManager>.Instance.HasPendingUploadProgress)
			{
				MonoSingleton<TournamentManager>.Instance.RetryUpdateTournamentRoomPlayer(MonoSingleton<TournamentManager>.Instance.TournamentRoomId, PlayerSystem.Instance.Name, PlayerSystem.Instance.PrestigeCount, delegate(TournamentManager.ServerResult serverResult)
				{
					if (serverResult == TournamentManager.ServerResult.SUCCESS)
					{
						// Uses a null callback, so UpdateReward is not called on this path, unlike
						// the direct retrieve below.
						MonoSingleton<TournamentManager>.Instance.RetrieveTournamentRoomPlayersRanking(MonoSingleton<TournamentManager>.Instance.TournamentRoomId, null);
					}
					else if (serverResult == TournamentManager.ServerResult.UPLOAD_IN_PROGRESS)
					{
						MonoSingleton<TournamentManager>.Instance.WaitForUploadInProgress(ForceUpdateLeaderboard);
					}
					else if (serverResult == TournamentManager.ServerResult.NO_INTERNET && !hasShownOnceThisTime)
					{
						MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_INTERNET_REQUIRED);
						hasShownOnceThisTime = true;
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
			return;
		}
		// Draw mode: the ellipsis is hidden first and shown again only in the split layout below.
		ellipsisObject.SetActiveWithCheck(false);
		// If the player's index is below 7, the first nine entries of the ranking list already
		// include the player's row, so they are shown in order. Row slots beyond the list's length
		// are hidden.
		if (MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex < 7)
		{
			for (int i = 0; i < LEADERBOARD_MAX_ITEMS; i++)
			{
				if (MonoSingleton<TournamentManager>.Instance.RankingsList.HasIndex(i))
				{
					// Rows are stacked 75 units apart, going down from the container's origin.
					leaderboardItems[i].transform.localPosition = new Vector3(0f, i * -75f, 0f);
					leaderboardItems[i].gameObject.SetActiveWithCheck(true);
					leaderboardItems[i].UpdateItem(MonoSingleton<TournamentManager>.Instance.RankingsList[i]);
				}
				else
				{
					leaderboardItems[i].gameObject.SetActiveWithCheck(false);
				}
			}
		}
		else
		{
			// Split layout: top entries first, then an ellipsis row, then the adjacent entries
			// around the player at the bottom. Example: with 3 adjacent entries the cutoff is 9 -
			// 3 - 1 = 5. Rows 0 to 4 show rankings 0 to 4, row 5 holds the ellipsis, and rows 6 to
			// 8 show adjacent entries 0 to 2.
			for (int j = 0; j < LEADERBOARD_MAX_ITEMS; j++)
			{
				if (j < LEADERBOARD_MAX_ITEMS - MonoSingleton<TournamentManager>.Instance.AdjacentRankingList.Count - 1)
				{
					leaderboardItems[j].transform.localPosition = new Vector3(0f, j * -75f, 0f);
					leaderboardItems[j].gameObject.SetActiveWithCheck(true);
					leaderboardItems[j].UpdateItem(MonoSingleton<TournamentManager>.Instance.RankingsList[j]);
				}
				else if (j == LEADERBOARD_MAX_ITEMS - MonoSingleton<TournamentManager>.Instance.AdjacentRankingList.Count - 1)
				{
					leaderboardItems[j].gameObject.SetActiveWithCheck(false);
					// The ellipsis is placed in world space, at the container's world height plus
					// the row offset and at world x 0. The rows themselves use local positions.
					ellipsisObject.transform.position = new Vector3(0f, leaderboardItemContainer.position.y + j * -75f, leaderboardItemContainer.position.z);
					ellipsisObject.SetActiveWithCheck(true);
				}
				else
				{
					leaderboardItems[j].transform.localPosition = new Vector3(0f, j * -75f, 0f);
					leaderboardItems[j].gameObject.SetActiveWithCheck(true);
					// Example: with Count 3, row j maps to adjacent index j - 6, so rows 6 to 8
					// take entries 0 to 2.
					leaderboardItems[j].UpdateItem(MonoSingleton<TournamentManager>.Instance.AdjacentRankingList[j - (LEADERBOARD_MAX_ITEMS - MonoSingleton<TournamentManager>.Instance.AdjacentRankingList.Count)]);
				}
			}
		}
		TournamentManager.TournamentRankingData tournamentRankingData = MonoSingleton<TournamentManager>.Instance.RankingsList[MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex];
		FormulaSettings.TournamentVariables tournamentVars = FormulaSettings.Instance.tournamentVars;
		TournamentPrizeSettings[] prizes = MonoSingleton<TournamentManager>.Instance.GetCurrentTierSettings().prizes;
		// Finds the prize bracket containing the player's rank. It defaults to the last bracket
		// and otherwise takes the bracket just before the first lower bound that exceeds the rank.
		// Example: with lower bounds 1, 2, 4 and 11, rank 3 gives bracket 1 (ranks 2 to 3), and
		// rank 20 gives bracket 3.
		int prizeIndex = prizes.Length - 1;
		for (int k = 1; k < prizes.Length; k++)
		{
			TournamentPrizeSettings tournamentPrizeSettings = prizes[k];
			if (tournamentRankingData.rank < tournamentPrizeSettings.rankLowerBound)
			{
				prizeIndex = k - 1;
				break;
			}
		}
		currentRankingPrizeItem.gameObject.SetActiveWithCheck(true);
		// A bracket ends one rank before the next bracket's lower bound. The last bracket ends at
		// defaultMaxPlayersPerRoom from the formula settings.
		if (prizes.HasIndex(prizeIndex + 1))
		{
			currentRankingPrizeItem.UpdateRankText(prizes[prizeIndex].rankLowerBound, prizes[prizeIndex + 1].rankLowerBound - 1);
		}
		else
		{
			currentRankingPrizeItem.UpdateRankText(prizes[prizeIndex].rankLowerBound, tournamentVars.defaultMaxPlayersPerRoom);
		}
		currentRankingPrizeItem.UpdateTrophyText((int)prizes[prizeIndex].trophyRewardAmount);
		currentRankingPrizeItem.UpdateGemText((int)prizes[prizeIndex].gemRewardAmount);
		currentRankingPrizeItem.UpdateCrystalText((int)prizes[prizeIndex].crystalRewardAmount);
		currentRankingPrizeItem.UpdateSkillPointText((int)prizes[prizeIndex].skillPointRewardAmount);
		// The next item shows the bracket before the current one, which covers better ranks.
		// Example: rank 3 in bracket 1 shows bracket 0 as ranks 1 to 1. For the top bracket there
		// is nothing better, so the item is hidden.
		if (prizeIndex > 0)
		{
			nextRankingPrizeItem.gameObject.SetActiveWithCheck(true);
			nextRankingPrizeItem.UpdateRankText(prizes[prizeIndex - 1].rankLowerBound, prizes[prizeIndex].rankLowerBound - 1);
			nextRankingPrizeItem.UpdateTrophyText((int)prizes[prizeIndex - 1].trophyRewardAmount);
			nextRankingPrizeItem.UpdateGemText((int)prizes[prizeIndex - 1].gemRewardAmount);
			nextRankingPrizeItem.UpdateCrystalText((int)prizes[prizeIndex - 1].crystalRewardAmount);
			nextRankingPrizeItem.UpdateSkillPointText((int)prizes[prizeIndex - 1].skillPointRewardAmount);
		}
		else
		{
			nextRankingPrizeItem.gameObject.SetActiveWithCheck(false);
		}
	}

	/// <summary>
	/// Does nothing until the ranking list holds the player's index. When it does, it shows the
	/// exact rank as both ends of the range, the prize for the player's tier and rank, and the
	/// progress with an "m" suffix, so 1250 becomes "1250m".
	/// </summary>
	private void UpdateReward()
	{
		if (MonoSingleton<TournamentManager>.Instance.RankingsList.HasIndex(MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex))
		{
			TournamentManager.TournamentRankingData tournamentRankingData = MonoSingleton<TournamentManager>.Instance.RankingsList[MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex];
			TournamentPrizeSettings prizeSetting = MonoSingleton<TournamentManager>.Instance.GetPrizeSetting(MonoSingleton<TournamentManager>.Instance.PlayerTier, tournamentRankingData.rank);
			rewardPrizeItem.UpdateRankText(tournamentRankingData.rank, tournamentRankingData.rank);
			rewardPrizeItem.UpdateTrophyText((int)prizeSetting.trophyRewardAmount);
			rewardPrizeItem.UpdateGemText((int)prizeSetting.gemRewardAmount);
			rewardPrizeItem.UpdateCrystalText((int)prizeSetting.crystalRewardAmount);
			rewardPrizeItem.UpdateSkillPointText((int)prizeSetting.skillPointRewardAmount);
			resultProgressText.SetText(string.Format("{0}m", tournamentRankingData.progress));
		}
	}

	/// <summary>
	/// Grants the prize for the player's tier and rank: gems, one random new crystal per crystal
	/// counted, skill points, a statistic update and trophies. It then resets the tournament and
	/// plays the reward effect. Like UpdateReward, it does nothing until the ranking list holds the
	/// player's index.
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
		for (int i = 0; i < (int)prizeSetting.crystalRewardAmount; i++)
		{
			CrystalData randomNewCrystal = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
			MonoSingleton<CrystalManager>.Instance.AcquireCrystal(randomNewCrystal);
			crystals.Add(randomNewCrystal);
		}
		int missionSkillPoints = 0;
		MissionManager.Mission tournamentMission = MonoSingleton<MissionManager>.Instance.TournamentMission;
		// Adds every skill-point reward of a completed mission to the prize's skill points. The
		// mission is removed whether or not it was completed.
		if (tournamentMission != null)
		{
			if (tournamentMission.IsTargetComplete)
			{
				for (int j = 0; j < tournamentMission.Rewards.Length; j++)
				{
					if (tournamentMission.Rewards[j].type == RewardItemData.RewardType.SkillPoint)
					{
						missionSkillPoints += tournamentMission.Rewards[j].GetRewardAmount();
					}
				}
			}
			MonoSingleton<MissionManager>.Instance.RemoveTournamentMission();
		}
		MonoSingleton<SkillManager>.Instance.AddSkillPoints((int)prizeSetting.skillPointRewardAmount + missionSkillPoints);
		MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, (int)prizeSetting.skillPointRewardAmount + missionSkillPoints);
		// AddTrophy's return value decides whether the tier-promotion popup is chained after the
		// reward effect.
		bool isTierPromoted = MonoSingleton<TournamentManager>.Instance.AddTrophy((int)prizeSetting.trophyRewardAmount);
		// Everything the effect call needs (gem amount, crystal list, skill points, trophies) is
		// taken from locals read before the reset.
		MonoSingleton<TournamentManager>.Instance.ResetTournament();
		HidePopUp();
		Action callback = null;
		if (isTierPromoted)
		{
			callback = delegate
			{
				MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_TIER_PROMOTION);
			};
		}
		MonoSingleton<UIManager>.Instance.ShowReceiveTournamentRewardEffect((int)prizeSetting.gemRewardAmount, 50, crystals, (int)prizeSetting.skillPointRewardAmount + missionSkillPoints, (int)prizeSetting.trophyRewardAmount, callback);
	}

	/// <summary>
	/// Counts down to the join end while joining is open, or to the join start while it is not. The
	/// seconds are passed as a float to the hours-and-minutes formatter. Example: join end 12:00:00
	/// and server time 11:30:00 give 1800.
	/// </summary>
	private void UpdateTournamentJoinEndTime()
	{
		double secondsLeft;
		if (MonoSingleton<TournamentManager>.Instance.IsTournamentAvailableForJoin)
		{
			joinEndTimeLabelObject.SetActiveWithCheck(true);
			joinStartTimeLabelObject.SetActiveWithCheck(false);
			joinButton.IsEnabled = true;
			// DateTime.MaxValue marks a time that has not been loaded. Because the tick calls this
			// every second outside a room, a retrieval is requested on each tick until a real time
			// arrives.
			if (MonoSingleton<TournamentManager>.Instance.TournamentJoinEndTime == DateTime.MaxValue)
			{
				HandleRetriveData();
			}
			secondsLeft = (MonoSingleton<TournamentManager>.Instance.TournamentJoinEndTime - MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds;
		}
		else
		{
			joinEndTimeLabelObject.SetActiveWithCheck(false);
			joinStartTimeLabelObject.SetActiveWithCheck(true);
			joinButton.IsEnabled = false;
			if (MonoSingleton<TournamentManager>.Instance.TournamentJoinStartTime == DateTime.MaxValue)
			{
				HandleRetriveData();
			}
			secondsLeft = (MonoSingleton<TournamentManager>.Instance.TournamentJoinStartTime - MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds;
		}
		timeLeftToJoinText.SetText(DateTimeEx.SecondsToHourMinutesString(Convert.ToSingle(secondsLeft)), false);
	}

	/// <summary>
	/// Only failure results are handled here: the internet popup is shown once per showing, and the
	/// end-time fields show a connection error.
	/// </summary>
	private void HandleRetriveData()
	{
		MonoSingleton<TournamentManager>.Instance.CheckTimeLeftToJoinTournament(delegate(TournamentManager.ServerResult result)
		{
			if (result == TournamentManager.ServerResult.NO_INTERNET || result == TournamentManager.ServerResult.FAILED)
			{
				if (!hasShownOnceThisTime)
				{
					MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_INTERNET_REQUIRED);
					hasShownOnceThisTime = true;
				}
				timeUntilEndLabel.SetText(Language.Get("ui_popup_tournament_text_connectionerror"));
				timeUntilEndText.SetText("-", false);
			}
		});
	}

	/// <summary>
	/// Picks the end display. An "ends in" countdown to the player's own end time is shown while
	/// their run is active and they have not left. A "waiting for players" countdown to the overall
	/// end is shown once their run is over or they left. A connection error is shown when offline,
	/// unsynced, or when the needed time is unknown.
	/// </summary>
	private void UpdateTournamentEndTime()
	{
		if (!MonoSingleton<TournamentManager>.Instance.IsConnectionReachable)
		{
			timeUntilEndLabel.SetText(Language.Get("ui_popup_tournament_text_connectionerror"));
			timeUntilEndText.SetText("-", false);
		}
		else if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync && MonoSingleton<TournamentManager>.Instance.HasValueForTournamentPlayerEndTime)
		{
			if (!MonoSingleton<TournamentManager>.Instance.HasPlayerTournamentEnded && MonoSingleton<TournamentManager>.Instance.CurrentPlayerStatus != TournamentManager.PlayerStatus.Left)
			{
				double secondsLeft = (MonoSingleton<TournamentManager>.Instance.TournamentPlayerEndTime - MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds;
				timeUntilEndLabel.SetText(Language.Get("ui_popup_tournament_text_endsin"));
				timeUntilEndText.SetText(DateTimeEx.SecondsToHourMinutesString(Convert.ToSingle(secondsLeft)), false);
			}
			else if (MonoSingleton<TournamentManager>.Instance.HasValueForTournamentEndTime)
			{
				double secondsLeft = (MonoSingleton<TournamentManager>.Instance.TournamentEndTime - MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds;
				timeUntilEndLabel.SetText(Language.Get("ui_popup_tournament_text_waitingplayers"));
				timeUntilEndText.SetText(DateTimeEx.SecondsToHourMinutesString(Convert.ToSingle(secondsLeft)), false);
			}
			else
			{
				timeUntilEndLabel.SetText(Language.Get("ui_popup_tournament_text_connectionerror"));
				timeUntilEndText.SetText("-", false);
			}
		}
		else
		{
			timeUntilEndLabel.SetText(Language.Get("ui_popup_tournament_text_connectionerror"));
			timeUntilEndText.SetText("-", false);
		}
	}

	/// <summary>
	/// While a retrieve is running, or before any update, it shows "updating". Otherwise it shows
	/// the age of the last update: under 0.5 minutes is "just now", under 1 minute is "&lt;1"
	/// minutes, and anything else is the whole minutes rounded down, so 3.7 shows as 3.
	/// </summary>
	private void UpdateLastUpdatedTime()
	{
		if (MonoSingleton<TournamentManager>.Instance.LastRankingUpdateTime.HasValue)
		{
			if (MonoSingleton<TournamentManager>.Instance.IsRetrieveInProgress)
			{
				lastUpdatedText.SetText(Language.Get("ui_popup_tournament_leaderboard_updating"));
				return;
			}
			double totalMinutes = (MonoSingleton<TimeManager>.Instance.ServerUtcTime - MonoSingleton<TournamentManager>.Instance.LastRankingUpdateTime.Value).TotalMinutes;
			string timeAgoText;
			timeAgoText = ((!(totalMinutes < 0.5)) ? ((totalMinutes < 1.0) ? ("<" + string.Format(Language.Get("ui_textformat_minutesago"), 1)) : string.Format(Language.Get("ui_textformat_minutesago"), Convert.ToInt32(Math.Floor(totalMinutes)))) : Language.Get("ui_popup_tournament_leaderboard_justnow"));
			lastUpdatedText.SetText(string.Format(Language.Get("ui_popup_tournament_textformat_lastupdated"), timeAgoText));
		}
		else
		{
			lastUpdatedText.SetText(Language.Get("ui_popup_tournament_leaderboard_updating"));
		}
	}

	/// <summary>
	/// Turns the current tier's brackets into rank ranges for both the prize list and the join
	/// view. A bracket with no matching slot in an array is skipped for that array. The last
	/// bracket's upper bound comes from the TournamentManager's defaultMaxPlayersPerRoom.
	/// </summary>
	private void UpdatePrizeItems()
	{
		TournamentPrizeSettings[] prizes = MonoSingleton<TournamentManager>.Instance.GetCurrentTierSettings().prizes;
		for (int i = 0; i < prizes.Length; i++)
		{
			TournamentPrizeSettings tournamentPrizeSettings = prizes[i];
			int rankLowerBound = tournamentPrizeSettings.rankLowerBound;
			int rankUpperBound;
			if (prizes.HasIndex(i + 1))
			{
				rankUpperBound = prizes[i + 1].rankLowerBound - 1;
			}
			else
			{
				rankUpperBound = MonoSingleton<TournamentManager>.Instance.defaultMaxPlayersPerRoom;
			}
			if (prizeItems.HasIndex(i))
			{
				prizeItems[i].UpdateRankText(rankLowerBound, rankUpperBound);
				prizeItems[i].UpdateTrophyText((int)tournamentPrizeSettings.trophyRewardAmount);
				prizeItems[i].UpdateGemText((int)tournamentPrizeSettings.gemRewardAmount);
				prizeItems[i].UpdateCrystalText((int)tournamentPrizeSettings.crystalRewardAmount);
				prizeItems[i].UpdateSkillPointText((int)tournamentPrizeSettings.skillPointRewardAmount);
			}
			if (joinPrizeItems.HasIndex(i))
			{
				joinPrizeItems[i].UpdateRankText(rankLowerBound, rankUpperBound);
				joinPrizeItems[i].UpdateTrophyText((int)tournamentPrizeSettings.trophyRewardAmount);
				joinPrizeItems[i].UpdateGemText((int)tournamentPrizeSettings.gemRewardAmount);
				joinPrizeItems[i].UpdateCrystalText((int)tournamentPrizeSettings.crystalRewardAmount);
				joinPrizeItems[i].UpdateSkillPointText((int)tournamentPrizeSettings.skillPointRewardAmount);
			}
		}
	}

	/// <summary>
	/// Writes the same tier icon, tier name and trophy count into every slot of each array, so all
	/// copies on the different views stay in sync.
	/// </summary>
	private void UpdateTierInfo()
	{
		TournamentTierSettings currentTierSettings = MonoSingleton<TournamentManager>.Instance.GetCurrentTierSettings();
		int playerTrophies = MonoSingleton<TournamentManager>.Instance.PlayerTrophies;
		for (int i = 0; i < tierIcons.Length; i++)
		{
			tierIcons[i].SetSprite(currentTierSettings.tierIcon);
		}
		for (int j = 0; j < tierNameTexts.Length; j++)
		{
			tierNameTexts[j].SetText(currentTierSettings.TierName);
		}
		for (int k = 0; k < trophiesTexts.Length; k++)
		{
			trophiesTexts[k].SetText(playerTrophies.ToString());
		}
	}

	/// <summary>
	/// Only records the state, so that BringToFront knows the popup was covered.
	/// </summary>
	public override void SendToBack()
	{
		currentState = State.SentToBack;
	}

	/// <summary>
	/// Refreshes tier and prize data only when returning from being covered. The leaderboard is
	/// left to the tick and the ranking event.
	/// </summary>
	public override void BringToFront()
	{
		if (currentState == State.SentToBack)
		{
			currentState = State.Opened;
			UpdateTierInfo();
			UpdatePrizeItems();
		}
	}
}
