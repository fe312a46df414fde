/*
 * Both the prepare step and the claim read the tier from TournamentManager's current trophies, so
 * the gift granted is the one shown as long as trophies do not change in between. Claiming grants
 * gems, then crystals one at a time, then skill points, hides the pop-up, plays the reward effect
 * and saves.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shown when a claimed prize's trophies reach a higher tier: the new tier's icon and name, and
/// its promotion gift of gems, crystals and skill points, given once when the player claims it.
/// </summary>
public class TournamentTierPromotionPopUp : PopUp
{
	public tk2dBaseSprite tierIcon;

	public tk2dTextMesh tierNameText;

	public TournamentPrizeItem rewardPrizeItem;

	public SpriteButton claimButton;

	public override bool Init()
	{
		if (base.Init())
		{
			claimButton.OnClick += ClaimButtonClickHandler;
			return true;
		}
		return false;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		TournamentTierSettings tier = MonoSingleton<TournamentManager>.Instance.GetCurrentTierSettings();
		tierIcon.SetSprite(tier.tierIcon);
		tierNameText.SetText(tier.TierName);
		rewardPrizeItem.UpdateGemText(tier.promotionGemRewardAmount);
		rewardPrizeItem.UpdateCrystalText(tier.promotionCrystalRewardAmount);
		rewardPrizeItem.UpdateSkillPointText(tier.promotionSkillPointRewardAmount);
		claimButton.IsEnabled = true;
	}

	private void ClaimButtonClickHandler()
	{
		// Disabled first so another tap before the pop-up hides cannot grant the gift twice.
		claimButton.IsEnabled = false;
		TournamentTierSettings tier = MonoSingleton<TournamentManager>.Instance.GetCurrentTierSettings();
		PlayerSystem.Instance.AddGems(tier.promotionGemRewardAmount);
		List<CrystalData> crystals = new List<CrystalData>();
		for (int i = 0; i < tier.promotionCrystalRewardAmount; i++)
		{
			// Each crystal is drawn and acquired before the next draw, and kept for the reward
			// effect.
			CrystalData crystal = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
			MonoSingleton<CrystalManager>.Instance.AcquireCrystal(crystal);
			crystals.Add(crystal);
		}
		MonoSingleton<SkillManager>.Instance.AddSkillPoints(tier.promotionSkillPointRewardAmount);
		// The gift's skill points also count toward the collected skill points statistic.
		MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, tier.promotionSkillPointRewardAmount);
		HidePopUp();
		MonoSingleton<UIManager>.Instance.ShowReceiveTournamentRewardEffect(tier.promotionGemRewardAmount, 50, crystals, tier.promotionSkillPointRewardAmount);
		// Saved right after granting so the gift is kept.
		MonoSingleton<GameManager>.Instance.SaveGame(true);
	}
}
