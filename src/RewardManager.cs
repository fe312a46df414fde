using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grants reward assets through the managers that own each currency, and keeps the one-time social
/// follow and rate-app rewards, whose flags live in PlayerPrefs.
/// </summary>
public class RewardManager : MonoSingleton<RewardManager>
{
	private const string FOLLOW_KEY_FORMAT = "FollowRewarded_{0}";
	private const string ASKED_FOR_RATING_KEY = "HasAskedForRating";
	private const string RATE_APP_REWARDED_KEY = "RateAppRewarded";

	public RewardItemData FollowReward { get { return FormulaSettings.Instance.rewardVars.followReward; } }
	public RewardItemData RateAppReward { get { return FormulaSettings.Instance.rewardVars.rateReward; } }

	public bool IsFollowFacebookRewarded { get { return IsFollowRewarded("Facebook"); } }
	public bool IsFollowTwitterRewarded { get { return IsFollowRewarded("Twitter"); } }
	public bool IsFollowInstagramRewarded { get { return IsFollowRewarded("Instagram"); } }
	public bool IsFollowYoutubeRewarded { get { return IsFollowRewarded("Youtube"); } }

	public bool HasAskedForRating
	{
		get { return PlayerPrefs.GetInt(ASKED_FOR_RATING_KEY) == 1; }
		set { PlayerPrefs.SetInt(ASKED_FOR_RATING_KEY, value ? 1 : 0); }
	}

	/// <summary>
	/// The rating is asked for once, after the player's first prestige.
	/// </summary>
	public bool ShouldAskForRating
	{
		get { return !HasAskedForRating && PlayerSystem.Instance.PrestigeCount > 0; }
	}

	/// <summary>
	/// Grants the real amounts; the reward effects add the displayed gold and gems. Dynamic and
	/// EventInstantChest rewards grant nothing here: their pop-ups grant the chosen reward.
	/// </summary>
	public RewardData GiveReward(RewardItemData rewardItemData)
	{
		int amount = rewardItemData.GetRewardAmount();
		RewardData rewardData = new RewardData();
		switch (rewardItemData.type)
		{
		case RewardItemData.RewardType.GoldByMonster:
			BigNumber gold = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), Monster.Type.Normal) * amount;
			PlayerSystem.Instance.AddGold(gold);
			rewardData = new GoldRewardData { goldAmount = gold };
			break;
		case RewardItemData.RewardType.Gem:
			PlayerSystem.Instance.AddGems(amount);
			break;
		case RewardItemData.RewardType.Relic:
			PlayerSystem.Instance.AddRelics(amount);
			break;
		case RewardItemData.RewardType.Crystal:
			rewardData = GiveCrystals(amount, null);
			break;
		case RewardItemData.RewardType.AmethystCrystalSet:
			rewardData = GiveCrystals(amount, CrystalManager.CrystalType.Amethyst);
			break;
		case RewardItemData.RewardType.EmeraldCrystalSet:
			rewardData = GiveCrystals(amount, CrystalManager.CrystalType.Emerald);
			break;
		case RewardItemData.RewardType.GarnetCrystalSet:
			rewardData = GiveCrystals(amount, CrystalManager.CrystalType.Garnet);
			break;
		case RewardItemData.RewardType.SkillPoint:
			MonoSingleton<SkillManager>.Instance.AddSkillPoints(amount);
			break;
		case RewardItemData.RewardType.Chest:
			MonoSingleton<CoopManager>.Instance.AddChest(amount);
			break;
		case RewardItemData.RewardType.EventChest:
			MonoSingleton<CoopManager>.Instance.AddEventChest(amount);
			break;
		case RewardItemData.RewardType.BurrowerCrab:
			PlayerSystem.Instance.AddBurrowCrabCount(amount);
			break;
		}
		rewardData.type = rewardItemData.type;
		rewardData.amount = amount;
		return rewardData;
	}

	/// <summary>
	/// Without a set type, each unit is one random crystal; with a type, each unit is the whole set
	/// of that type.
	/// </summary>
	private CrystalRewardData GiveCrystals(int amount, CrystalManager.CrystalType? setType)
	{
		List<CrystalData> crystals = new List<CrystalData>();
		for (int i = 0; i < amount; i++)
		{
			CrystalData[] acquired = setType.HasValue ? MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(setType.Value) : new CrystalData[] { MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal() };
			for (int j = 0; j < acquired.Length; j++)
			{
				MonoSingleton<CrystalManager>.Instance.AcquireCrystal(acquired[j]);
				crystals.Add(acquired[j]);
			}
		}
		return new CrystalRewardData { crystalDataList = crystals.ToArray() };
	}

	public bool GiveFacebookReward()
	{
		return GiveFollowReward("Facebook");
	}

	public bool GiveTwitterReward()
	{
		return GiveFollowReward("Twitter");
	}

	public bool GiveInstagramReward()
	{
		return GiveFollowReward("Instagram");
	}

	public bool GiveYoutubeReward()
	{
		return GiveFollowReward("Youtube");
	}

	public void GiveRateAppReward()
	{
		if (PlayerPrefs.GetInt(RATE_APP_REWARDED_KEY) == 0)
		{
			PlayerPrefs.SetInt(RATE_APP_REWARDED_KEY, 1);
			GiveReward(RateAppReward);
			MonoSingleton<GameManager>.Instance.SaveGame(true);
		}
	}

	private bool IsFollowRewarded(string site)
	{
		return PlayerPrefs.GetInt(string.Format(FOLLOW_KEY_FORMAT, site)) == 1;
	}

	/// <summary>
	/// Grants the follow reward once per site; false when that site was already rewarded.
	/// </summary>
	private bool GiveFollowReward(string site)
	{
		if (IsFollowRewarded(site))
		{
			return false;
		}
		PlayerPrefs.SetInt(string.Format(FOLLOW_KEY_FORMAT, site), 1);
		GiveReward(FollowReward);
		MonoSingleton<GameManager>.Instance.SaveGame(true);
		return true;
	}
}
