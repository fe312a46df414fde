using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Counts evolutions per creature slot and turns the number reached per slot into a family-wide
/// damage bonus stat.
/// </summary>
public class EvolutionManager : MonoSingleton<EvolutionManager>, ISaveGameDataHandler
{
	private const string KEY_PREFIX = "playercreature_";

	/// <summary>
	/// Indexed by slot index, so slot order must match Krill, Crab, Lobster. ReapplyStats reads one
	/// entry per slot.
	/// </summary>
	private static Stat.Type[] evolutionBonusStats = new Stat.Type[3]
	{
		Stat.Type.AllKrillEvolutionBonusDamageIncrease,
		Stat.Type.AllCrabEvolutionBonusDamageIncrease,
		Stat.Type.AllLobsterEvolutionBonusDamageIncrease
	};

	private Dictionary<string, EvolutionCreatureInfo>[] evolutionCounterList;

	private Dictionary<string, EvolutionCreatureInfo> evolutionList = new Dictionary<string, EvolutionCreatureInfo>();

	private Dictionary<string, EvolutionData> evolutionDataList = new Dictionary<string, EvolutionData>();

	private List<Stat> appliedStats = new List<Stat>();

	private List<EvolutionCreatureInfo> evolutionsForGild = new List<EvolutionCreatureInfo>();

	public void Load()
	{
		// PlayerCreatureSystem slots must exist before Load runs.
		evolutionCounterList = new Dictionary<string, EvolutionCreatureInfo>[PlayerCreatureSystem.Instance.CreatureSlots.Length];
		for (int i = 0; i < PlayerCreatureSystem.Instance.CreatureSlots.Length; i++)
		{
			PlayerCreatureSlot playerCreatureSlot = (PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[i];
			Dictionary<string, EvolutionCreatureInfo> evolutionCounter = new Dictionary<string, EvolutionCreatureInfo>();
			EvolutionCreatureInfo value = new EvolutionCreatureInfo
			{
				creatureData = playerCreatureSlot.BaseSetting.creatureData,
				slotIndex = i,
				evolutionCount = 1
			};
			// The base creature starts at count 1 in evolutionList only. It is never in the slot
			// counter, so it adds nothing to GetSlotEvolutionCount and is not picked for gilding.
			evolutionList.Add(playerCreatureSlot.BaseSetting.creatureData.shortKey, value);
			InitEvolutionCounterRecursive(ref evolutionCounter, ((PlayerCreatureSlotBaseSetting)playerCreatureSlot.BaseSetting).evolutions, i);
			evolutionCounterList[i] = evolutionCounter;
		}
		SaveGameSystem.Instance.RegisterSaveGameData("Evolution", this);
	}

	/// <summary>
	/// Walks tiers, then branches depth-first. Every shortKey must be unique across all slots,
	/// because Dictionary.Add throws on a duplicate.
	/// </summary>
	private void InitEvolutionCounterRecursive(ref Dictionary<string, EvolutionCreatureInfo> evolutionCounter, EvolutionSettings evolutionSettings, int slotIndex)
	{
		for (int i = 0; i < evolutionSettings.tiers.Length; i++)
		{
			for (int j = 0; j < evolutionSettings.tiers[i].evolutionChoices.Length; j++)
			{
				EvolutionCreatureInfo evolutionCreatureInfo = new EvolutionCreatureInfo
				{
					creatureData = evolutionSettings.tiers[i].evolutionChoices[j].creatureData,
					slotIndex = slotIndex
				};
				evolutionCounter.Add(evolutionSettings.tiers[i].evolutionChoices[j].creatureData.shortKey, evolutionCreatureInfo);
				evolutionList.Add(evolutionSettings.tiers[i].evolutionChoices[j].creatureData.shortKey, evolutionCreatureInfo);
				evolutionDataList.Add(evolutionSettings.tiers[i].evolutionChoices[j].creatureData.shortKey, evolutionSettings.tiers[i].evolutionChoices[j]);
				evolutionsForGild.Add(evolutionCreatureInfo);
			}
		}
		for (int k = 0; k < evolutionSettings.branches.Length; k++)
		{
			InitEvolutionCounterRecursive(ref evolutionCounter, evolutionSettings.branches[k], slotIndex);
		}
	}

	public EvolutionData GetEvolutionData(string key)
	{
		if (evolutionDataList.ContainsKey(key))
		{
			return evolutionDataList[key];
		}
		return null;
	}

	public void RecordEvolution(int slotIndex, EvolutionData evolutionData)
	{
		Dictionary<string, EvolutionCreatureInfo> evolutionCounter = evolutionCounterList[slotIndex];
		if (evolutionCounter.ContainsKey(evolutionData.creatureData.shortKey))
		{
			evolutionCounter[evolutionData.creatureData.shortKey].evolutionCount++;
			// Runs before the statistics below so bonus stats match the new count.
			ReapplyStats();
			if (evolutionCounter[evolutionData.creatureData.shortKey].evolutionCount == 1)
			{
				evolutionCounter[evolutionData.creatureData.shortKey].isNewEvolution = true;
			}
		}
		int currentTier = ((PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[slotIndex]).CurrentTier;
		bool isNewHighestTier = false;
		string tierEventName = string.Empty;
		switch (PlayerCreatureSystem.Instance.CreatureSlots[slotIndex].CreatureFamily)
		{
		case Creature.Family.Krill:
			MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestAmethystEvolutions, GetSlotEvolutionCount(slotIndex));
			isNewHighestTier = MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestAmethystEvolutionTier, currentTier);
			// Tier is padded to two digits, e.g. tier 7 gives "T07".
			tierEventName = "Evolutions:HighestTier:AmethystT" + currentTier.ToString("D2");
			break;
		case Creature.Family.Crab:
			MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestEmeraldEvolutions, GetSlotEvolutionCount(slotIndex));
			isNewHighestTier = MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestEmeraldEvolutionTier, currentTier);
			tierEventName = "Evolutions:HighestTier:EmeraldT" + currentTier.ToString("D2");
			break;
		case Creature.Family.Lobster:
			MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestGarnetEvolutions, GetSlotEvolutionCount(slotIndex));
			isNewHighestTier = MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestGarnetEvolutionTier, currentTier);
			tierEventName = "Evolutions:HighestTier:GarnetT" + currentTier.ToString("D2");
			break;
		}
		// The tier event is sent only when UpdateStatistic reports a change.
		if (isNewHighestTier)
		{
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent(tierEventName);
		}
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Evolutions:Choice:" + evolutionData.analyticsName);
	}

	/// <summary>
	/// Next even number above currentCount: 0→2, 1→2, 2→4, 3→4.
	/// </summary>
	public int GetNextCount(int currentCount)
	{
		return (currentCount / 2 + 1) * 2;
	}

	/// <summary>
	/// Counts distinct evolutions reached at least once, not the sum of counts.
	/// </summary>
	public int GetSlotEvolutionCount(int slotIndex)
	{
		Dictionary<string, EvolutionCreatureInfo> evolutionCounter = evolutionCounterList[slotIndex];
		int reachedCount = 0;
		foreach (KeyValuePair<string, EvolutionCreatureInfo> item in evolutionCounter)
		{
			if (item.Value.evolutionCount > 0)
			{
				reachedCount++;
			}
		}
		return reachedCount;
	}

	public int GetSlotTotalEvolutionCount(int slotIndex)
	{
		return evolutionCounterList[slotIndex].Count;
	}

	/// <summary>
	/// shortKey must be in evolutionList, since the lookup returns null otherwise.
	/// </summary>
	public int GetEvolutionCount(string shortKey)
	{
		int slotIndex = GetEvolutionCreatureInfo(shortKey).slotIndex;
		return GetEvolutionCount(slotIndex, shortKey);
	}

	public int GetEvolutionCount(int slotIndex, string shortKey)
	{
		// Unknown slots or keys report 1, the same starting count as a base creature.
		if (!evolutionCounterList.HasIndex(slotIndex))
		{
			return 1;
		}
		if (!evolutionCounterList[slotIndex].ContainsKey(shortKey))
		{
			return 1;
		}
		return evolutionCounterList[slotIndex][shortKey].evolutionCount;
	}

	public EvolutionCreatureInfo GetEvolutionCreatureInfo(string shortKey)
	{
		if (evolutionList.ContainsKey(shortKey))
		{
			return evolutionList[shortKey];
		}
		return null;
	}

	/// <summary>
	/// Integer halves: with n = count/2 the result is 5·n(n+1)/2, and n(n+1) is always even.
	/// Examples: 1→0, 2 or 3→5, 4→15, 6→30.
	/// </summary>
	public int GetStatAmount(int count)
	{
		return count / 2 * (count / 2 + 1) / 2 * 5;
	}

	public void ReapplyStats()
	{
		// Removing first keeps bonuses from stacking on each call. A slot with no evolution
		// reached gets no stat.
		RemoveStats();
		for (int i = 0; i < evolutionCounterList.Length; i++)
		{
			Stat stat = new Stat();
			stat.type = evolutionBonusStats[i];
			int slotEvolutionCount = GetSlotEvolutionCount(i);
			if (slotEvolutionCount > 0)
			{
				stat.amount = GetStatAmount(slotEvolutionCount);
				MonoSingleton<GlobalStatSystem>.Instance.AddStat(stat);
				appliedStats.Add(stat);
			}
		}
	}

	public void RemoveStats()
	{
		foreach (Stat appliedStat in appliedStats)
		{
			MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(appliedStat);
		}
		appliedStats.Clear();
	}

	public void PrestigeReset()
	{
		// References are dropped without RemoveStat, then stats are rebuilt from current counts.
		appliedStats.Clear();
		ReapplyStats();
	}

	public string GetRandomEvolutionForGild()
	{
		EvolutionCreatureInfo evolutionCreatureInfo;
		// Picks until an evolution with count above zero turns up. At least one must have been
		// reached, or the loop does not end.
		do
		{
			evolutionCreatureInfo = evolutionsForGild.Choice();
		}
		while (evolutionCreatureInfo.evolutionCount <= 0);
		return evolutionCreatureInfo.creatureData.shortKey;
	}

	public void AddEvolutionGildLevel(string key, int level)
	{
		if (evolutionList.ContainsKey(key))
		{
			evolutionList[key].gildLevel += level;
			PlayerCreatureSystem.Instance.CheckAndAddGildedStats(key, level);
		}
	}

	public string GetSaveGameData()
	{
		EvolutionManagerSaveData evolutionManagerSaveData = new EvolutionManagerSaveData();
		evolutionManagerSaveData.Evolutions = new Dictionary<string, EvolutionSaveData>();
		foreach (KeyValuePair<string, EvolutionCreatureInfo> evolution in evolutionList)
		{
			// Keys are saved with the prefix length cut off the front. Loading adds the prefix
			// back.
			evolutionManagerSaveData.Evolutions.Add(evolution.Key.Remove(0, "playercreature_".Length), new EvolutionSaveData
			{
				Count = evolution.Value.evolutionCount,
				New = evolution.Value.isNewEvolution,
				GildLevel = evolution.Value.gildLevel
			});
		}
		return JsonConvert.SerializeObject(evolutionManagerSaveData);
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		EvolutionManagerSaveData evolutionManagerSaveData = JsonConvert.DeserializeObject<EvolutionManagerSaveData>(dataString);
		foreach (KeyValuePair<string, EvolutionSaveData> evolution in evolutionManagerSaveData.Evolutions)
		{
			// Saved keys with no matching evolution are ignored.
			if (evolutionList.ContainsKey("playercreature_" + evolution.Key))
			{
				evolutionList["playercreature_" + evolution.Key].evolutionCount = evolution.Value.Count;
				evolutionList["playercreature_" + evolution.Key].isNewEvolution = evolution.Value.New;
				evolutionList["playercreature_" + evolution.Key].gildLevel = evolution.Value.GildLevel;
			}
		}
		// Stats are rebuilt only after all counts are restored. Then gild bonuses are added for
		// every slot's selected evolutions.
		ReapplyStats();
		for (int i = 0; i < PlayerCreatureSystem.Instance.CreatureSlots.Length; i++)
		{
			EvolutionData[] selectedEvolutionData = ((PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[i]).GetSelectedEvolutionData();
			foreach (EvolutionData evolutionData in selectedEvolutionData)
			{
				int gildLevel = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(evolutionData.creatureData.shortKey).gildLevel;
				PlayerCreatureSystem.Instance.AddGildedStats(gildLevel);
			}
		}
	}
}
