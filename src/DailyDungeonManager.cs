using GameAnalyticsSDK;
using System;
using Newtonsoft.Json;

public class DailyDungeonManager : MonoSingleton<DailyDungeonManager>, ISaveGameDataHandler
{
	public const int BATTLE_COOLDOWN = 1800;

	public enum RewardType
	{
		Gem,
		Crystal
	}

	public class Reward
	{
		public RewardType type;

		public int amount;

		/// <summary>
		/// Slot 1 stays null unless AddSecondCrystal is called. AcquireCrystal receives the whole
		/// array either way.
		/// </summary>
		public CrystalData[] crystalData = new CrystalData[2];

		public void AddSecondCrystal()
		{
			crystalData[1] = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
		}
	}

	private class DailyDungeonRewardData
	{
		public RewardType type;

		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt amount;
	}

	private bool hasMigratedData;

	private DailyDungeonRewardData[] dailyRewards = new DailyDungeonRewardData[7];

	private BigNumber bossCurrentHealth;

	private DateTime? fightStartTime;

	public event Action OnComplete;

	public int ConsecutiveDays { get; private set; }

	public Reward UncollectedReward { get; set; }

	public DateTime LastFightDate { get; set; }

	/// <summary>
	/// Stored health at zero or below means no fight is in progress, so a full-health boss for the
	/// current day is returned. CurrentDay 0 gives day 1's health.
	/// </summary>
	public BigNumber BossCurrentHealth
	{
		get
		{
			if (bossCurrentHealth > BigNumber.ZERO)
			{
				return bossCurrentHealth;
			}
			return FormulaCalculations.CalculateMonsterHealth(CurrentDay + 1, Monster.Type.DailyBoss);
		}
	}

	/// <summary>
	/// Cycles through 0 to 6, so 9 consecutive days gives 2.
	/// </summary>
	public int CurrentDay
	{
		get
		{
			CheckData();
			return ConsecutiveDays % 7;
		}
	}

	/// <summary>
	/// False until server time is synced. A damaged boss reopens 30 minutes after the last fight
	/// started. A defeated one reopens only on a later local calendar day.
	/// </summary>
	public bool IsAvailable
	{
		get
		{
			CheckData();
			DateTime serverUtcTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
			{
				return false;
			}

			if (bossCurrentHealth > BigNumber.ZERO && (LastFightDate.AddMinutes(30.0)).CompareTo(serverUtcTime) <= 0)
			{
				return true;
			}

			// Both UTC times are shifted by the device's current offset, so the date comparison
			// uses the local day.
			if (bossCurrentHealth <= BigNumber.ZERO && LastFightDate.Add(utcOffset).Date.CompareTo(serverUtcTime.Add(utcOffset).Date) < 0)
			{
				return true;
			}
			return false;
		}
	}

	public bool IsUnlocked
	{
		get
		{
			CheckData();
			return PlayerSystem.Instance.PrestigeCount > 0 || (int)PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.dailyDungeonProgressRequirement;
		}
	}

	/// <summary>
	/// Stays true for the rest of the local day on which the boss was beaten.
	/// </summary>
	public bool IsBossDefeated
	{
		get
		{
			DateTime serverUtcTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			return bossCurrentHealth <= BigNumber.ZERO && LastFightDate.Add(utcOffset).Date.CompareTo(serverUtcTime.Add(utcOffset).Date) >= 0;
		}
	}

	/// <summary>
	/// GetReward reads these by (day - 1) % 7. It replaces the Crystal amounts here with 1.
	/// </summary>
	protected override void init()
	{
		base.init();
		dailyRewards[0] = new DailyDungeonRewardData
		{
			type = RewardType.Gem,
			amount = 10
		};
		dailyRewards[1] = new DailyDungeonRewardData
		{
			type = RewardType.Gem,
			amount = 15
		};
		dailyRewards[2] = new DailyDungeonRewardData
		{
			type = RewardType.Gem,
			amount = 20
		};
		dailyRewards[3] = new DailyDungeonRewardData
		{
			type = RewardType.Crystal,
			amount = 1
		};
		dailyRewards[4] = new DailyDungeonRewardData
		{
			type = RewardType.Gem,
			amount = 30
		};
		dailyRewards[5] = new DailyDungeonRewardData
		{
			type = RewardType.Gem,
			amount = 50
		};
		dailyRewards[6] = new DailyDungeonRewardData
		{
			type = RewardType.Crystal,
			amount = 1
		};
		SaveGameSystem.Instance.RegisterSaveGameData("DailyDgn", this);
	}

	public void Load()
	{
		CheckData();
	}

	public void GiveReward(Reward reward)
	{
		CheckData();
		switch (reward.type)
		{
		case RewardType.Gem:
			PlayerSystem.Instance.AddGems(reward.amount);
			AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", reward.amount, "DailyDungeon", "PearlReward");
			break;
		case RewardType.Crystal:
			MonoSingleton<CrystalManager>.Instance.AcquireCrystal(reward.crystalData);
			break;
		}
	}

	/// <summary>
	/// Streak count 4 maps to index 3, a single crystal. Count 8 wraps to index 0, 10 gems. A count
	/// of 0 or below yields 0 gems.
	/// </summary>
	public Reward GetReward(int consecutiveDays)
	{
		CheckData();
		Reward reward = new Reward();
		switch ((consecutiveDays - 1) % 7)
		{
		default:
			reward.type = RewardType.Gem;
			reward.amount = 0;
			break;
		case 0:
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
			reward.type = dailyRewards[(consecutiveDays - 1) % 7].type;
			reward.amount = dailyRewards[(consecutiveDays - 1) % 7].amount;
			break;
		}
		if (reward.type == RewardType.Crystal)
		{
			reward.amount = 1;
			reward.crystalData[0] = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
			reward.crystalData[1] = null;
		}
		return reward;
	}

	/// <summary>
	/// One-time import from PlayerSystem. The stored date is treated as local time and converted to
	/// UTC. Once the flag is set, including from a save, those fields are ignored.
	/// </summary>
	private void CheckData()
	{
		if (!hasMigratedData)
		{
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			ConsecutiveDays = PlayerSystem.Instance.DailyDungeonConsecutiveDays;
			LastFightDate = PlayerSystem.Instance.LastDailyDungeonDate - utcOffset;
			UncollectedReward = PlayerSystem.Instance.UncollectedDailyDungeonReward;
			hasMigratedData = true;
		}
	}

	public void RecordStartTime(DateTime startTime)
	{
		fightStartTime = startTime;
	}

	/// <summary>
	/// Records only after RecordStartTime, and only once per start. The cooldown counts from the
	/// fight's start time, not its end.
	/// </summary>
	public void RecordFight(BigNumber currentHealth)
	{
		if (fightStartTime.HasValue)
		{
			LastFightDate = fightStartTime.Value;
			bossCurrentHealth = currentHealth;
			fightStartTime = null;
		}
	}

	/// <summary>
	/// The label is built before the increment so it names the day just cleared. With
	/// ConsecutiveDays 6 this gives "Day7", then 7, and GetReward(7) returns index 6.
	/// </summary>
	public void Complete()
	{
		string dayLabel = "Day" + (CurrentDay + 1);
		ConsecutiveDays++;
		UncollectedReward = GetReward(ConsecutiveDays);
		GameAnalytics.NewDesignEvent("DailyDungeon:Cleared:" + dayLabel);
		if (this.OnComplete != null)
		{
			this.OnComplete();
		}
	}

	public void ResetLastFightDate()
	{
	}

	public string GetSaveGameData()
	{
		DailyDungeonSaveData saveData = new DailyDungeonSaveData
		{
			Migrate = hasMigratedData,
			BossHp = bossCurrentHealth,
			Uncollected = UncollectedReward,
			LastFight = LastFightDate,
			Days = ConsecutiveDays
		};
		return JsonConvert.SerializeObject(saveData);
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		DailyDungeonSaveData dailyDungeonSaveData = JsonConvert.DeserializeObject<DailyDungeonSaveData>(dataString);
		// Restoring the flag keeps CheckData from overwriting the loaded values with
		// PlayerSystem's.
		hasMigratedData = dailyDungeonSaveData.Migrate;
		bossCurrentHealth = dailyDungeonSaveData.BossHp;
		UncollectedReward = dailyDungeonSaveData.Uncollected;
		LastFightDate = dailyDungeonSaveData.LastFight;
		ConsecutiveDays = dailyDungeonSaveData.Days;
	}
}
