using DG.Tweening;
using UnityEngine;

/// <summary>
/// Gift calendar driven by the tournaments-joined achievement: item i is day i+1 and shows the
/// reward for level i.
/// </summary>
public class EntryGiftPopUp : PopUp
{
	public SpriteButton claimButton;

	public EntryGiftPopUpItem[] items;

	public override bool Init()
	{
		if (base.Init())
		{
			Achievement tournamentsJoinedAchievement = MonoSingleton<AchievementsManager>.Instance.TournamentsJoinedAchievement;
			for (int i = 0; i < items.Length; i++)
			{
				items[i].UpdateDayText(i + 1);
				items[i].UpdateRewardAmountText(string.Format("x{0}", tournamentsJoinedAchievement.GetReward(i)));
			}
			claimButton.OnClick += ClaimButtonClickHandler;
			return true;
		}
		return false;
	}

	private void ClaimButtonClickHandler()
	{
		Achievement tournamentsJoinedAchievement = MonoSingleton<AchievementsManager>.Instance.TournamentsJoinedAchievement;
		// ProgressPercentage is a fraction, so 1.0 means the target is reached.
		if (tournamentsJoinedAchievement.ProgressPercentage >= 1.0)
		{
			// Disabled right away so it cannot be claimed twice during the 0.8 s before the pop-up
			// hides.
			claimButton.IsEnabled = false;
			MonoSingleton<SkillManager>.Instance.AddSkillPoints(tournamentsJoinedAchievement.NextReward);
			MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, tournamentsJoinedAchievement.NextReward);
			// The item for the current level is stamped before IncreaseLevel moves the level on.
			items[tournamentsJoinedAchievement.CurrentLevel].Collect(tournamentsJoinedAchievement.NextReward);
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLLECT_ACHIEVEMENT);
			tournamentsJoinedAchievement.IncreaseLevel();
			DOVirtual.DelayedCall(0.8f, delegate
			{
				HidePopUp(false);
			});
			MonoSingleton<GameManager>.Instance.SaveGame();
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		UpdateItems();
		claimButton.IsEnabled = true;
	}

	private void UpdateItems()
	{
		Achievement tournamentsJoinedAchievement = MonoSingleton<AchievementsManager>.Instance.TournamentsJoinedAchievement;
		for (int i = 0; i < items.Length; i++)
		{
			// Levels below the current one are collected; the current day is available only once
			// its target is reached.
			if (tournamentsJoinedAchievement.CurrentLevel > i)
			{
				items[i].SetActive(EntryGiftPopUpItem.Mode.Collected);
			}
			else if (tournamentsJoinedAchievement.CurrentLevel == i && tournamentsJoinedAchievement.IsTargetReached)
			{
				items[i].SetActive(EntryGiftPopUpItem.Mode.Available);
			}
			else
			{
				items[i].SetActive(EntryGiftPopUpItem.Mode.NotAvailable);
			}
		}
	}
}
