using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Singleton that owns the 30 crystal records, turns their counts into global stat bonuses, and
/// saves them under the "Crystal" key.
/// </summary>
public class CrystalManager : MonoSingleton<CrystalManager>, ISaveGameDataHandler
{
	public enum CrystalType
	{
		Amethyst,
		Emerald,
		Garnet
	}

	public tk2dSpriteData[] amethystCrystalSprites;

	public tk2dSpriteData[] emeraldCrystalSprites;

	public tk2dSpriteData[] garnetCrystalSprites;

	private Dictionary<int, CrystalData> crystalsByIndex = new Dictionary<int, CrystalData>();

	private Dictionary<CrystalType, CrystalData[]> crystalsByType = new Dictionary<CrystalType, CrystalData[]>();

	private Dictionary<int, tk2dSpriteData> crystalsSpriteDataList = new Dictionary<int, tk2dSpriteData>();

	private List<CrystalData> newAcquiredCrystals = new List<CrystalData>();

	private List<CrystalData> allCrystalsList = new List<CrystalData>();

	private Stat amethystCrystalDamageBonus;

	private Stat emeraldCrystalDamageBonus;

	private Stat garnetCrystalDamageBonus;

	private Stat amethystCrystalSetDamageMultiplier;

	private Stat emeraldCrystalSetDamageMultiplier;

	private Stat garnetCrystalSetDamageMultiplier;

	private Stat allCreatureCrystalFullSetDamageMultiplier;

	public int TotalCrystalCount { get; private set; }

	public event Action<CrystalData> OnCrystalAcquired;

	/// <summary>
	/// Every Stat starts at zero. ReapplyStats later reuses these same objects, so they are created
	/// once here.
	/// </summary>
	protected override void init()
	{
		base.init();
		amethystCrystalDamageBonus = new Stat(Stat.Type.AllKrillCrystalBonusDamageIncrease, 0);
		emeraldCrystalDamageBonus = new Stat(Stat.Type.AllCrabCrystalBonusDamageIncrease, 0);
		garnetCrystalDamageBonus = new Stat(Stat.Type.AllLobsterCrystalBonusDamageIncrease, 0);
		amethystCrystalSetDamageMultiplier = new Stat(Stat.Type.AllKrillCrystalSetDamageMultiplierIncrease, 0);
		emeraldCrystalSetDamageMultiplier = new Stat(Stat.Type.AllCrabCrystalSetDamageMultiplierIncrease, 0);
		garnetCrystalSetDamageMultiplier = new Stat(Stat.Type.AllLobsterCrystalSetDamageMultiplierIncrease, 0);
		allCreatureCrystalFullSetDamageMultiplier = new Stat(Stat.Type.AllCreatureCrystalFullSetDamageMultiplierIncrease, 0);
	}

	/// <summary>
	/// Call this only once. A second call throws, because Dictionary.Add rejects the indices it
	/// already holds. Each sprite array needs at least 10 entries.
	/// </summary>
	public void Load()
	{
		crystalsByType.Add(CrystalType.Amethyst, new CrystalData[10]);
		crystalsByType.Add(CrystalType.Emerald, new CrystalData[10]);
		crystalsByType.Add(CrystalType.Garnet, new CrystalData[10]);
		for (int i = 0; i < 10; i++)
		{
			// Indices run 101–110, 201–210 and 301–310. Saves store these numbers, so changing
			// them orphans saved counts.
			int baseIndex = 101;
			CrystalData crystalData = new CrystalData
			{
				crystalIndex = baseIndex + i,
				crystalType = CrystalType.Amethyst
			};
			crystalsSpriteDataList.Add(crystalData.crystalIndex, amethystCrystalSprites[i]);
			crystalsByIndex.Add(baseIndex + i, crystalData);
			crystalsByType[CrystalType.Amethyst][i] = crystalData;
			allCrystalsList.Add(crystalData);
		}
		for (int j = 0; j < 10; j++)
		{
			int baseIndex = 201;
			CrystalData crystalData = new CrystalData
			{
				crystalIndex = baseIndex + j,
				crystalType = CrystalType.Emerald
			};
			crystalsSpriteDataList.Add(crystalData.crystalIndex, emeraldCrystalSprites[j]);
			crystalsByIndex.Add(baseIndex + j, crystalData);
			crystalsByType[CrystalType.Emerald][j] = crystalData;
			allCrystalsList.Add(crystalData);
		}
		for (int k = 0; k < 10; k++)
		{
			int baseIndex = 301;
			CrystalData crystalData = new CrystalData
			{
				crystalIndex = baseIndex + k,
				crystalType = CrystalType.Garnet
			};
			crystalsSpriteDataList.Add(crystalData.crystalIndex, garnetCrystalSprites[k]);
			crystalsByIndex.Add(baseIndex + k, crystalData);
			crystalsByType[CrystalType.Garnet][k] = crystalData;
			allCrystalsList.Add(crystalData);
		}
		TotalCrystalCount = 0;
		SaveGameSystem.Instance.RegisterSaveGameData("Crystal", this);
		MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged += GlobalStatSystemStatsChangedHandler;
	}

	/// <summary>
	/// The per-crystal bonus uses CrystalDamageIncrease, so only that stat changing needs a
	/// recompute.
	/// </summary>
	private void GlobalStatSystemStatsChangedHandler(Stat.Type statType)
	{
		if (statType == Stat.Type.CrystalDamageIncrease)
		{
			ReapplyStats();
		}
	}

	/// <summary>
	/// Returns the live internal array, not a copy. An unknown type gets an empty array.
	/// </summary>
	public CrystalData[] GetCrystalDataByType(CrystalType type)
	{
		CrystalData[] result;
		if (crystalsByType.ContainsKey(type))
		{
			result = crystalsByType[type];
		}
		else
		{
			result = new CrystalData[0];
		}
		return result;
	}

	public tk2dSpriteData GetCrystalSprite(int crystalIndex)
	{
		if (crystalsSpriteDataList.ContainsKey(crystalIndex))
		{
			return crystalsSpriteDataList[crystalIndex];
		}
		// Unknown indices get the default value rather than an exception.
		return default(tk2dSpriteData);
	}

	public tk2dSpriteData GetCrystalSprite(CrystalData crystalData)
	{
		return GetCrystalSprite(crystalData.crystalIndex);
	}

	/// <summary>
	/// Returns a fresh record with count 0 and changes nothing. The caller must pass it to
	/// AcquireCrystal. This throws if Load has not run.
	/// </summary>
	public CrystalData GetRandomNewCrystal()
	{
		List<int> counts = new List<int>();
		List<int> indices = new List<int>(crystalsByIndex.Count);
		int[] weights = new int[crystalsByIndex.Count];
		foreach (KeyValuePair<int, CrystalData> item in crystalsByIndex)
		{
			counts.Add(item.Value.crystalCount);
			indices.Add(item.Value.crystalIndex);
		}
		int minCount = counts[0];
		for (int i = 1; i < counts.Count; i++)
		{
			if (counts[i] < minCount)
			{
				minCount = counts[i];
			}
		}
		// With the lowest count at 0, the cap is 3. Counts of 3 or more get weight 0, count 2 gets
		// 5, and the rest get 10. The lowest crystal is always below the cap, so some weight is
		// nonzero.
		int countCap = (minCount + 1) * 3;
		for (int j = 0; j < counts.Count; j++)
		{
			if (counts[j] >= countCap)
			{
				weights[j] = 0;
			}
			else if (counts[j] == countCap - 1)
			{
				weights[j] = 5;
			}
			else
			{
				weights[j] = 10;
			}
		}
		// The indices and weights lists line up because both were filled in one pass over the
		// dictionary.
		int chosenIndex = RandomEx.WeightedChoice(indices, weights);
		return new CrystalData
		{
			crystalType = crystalsByIndex[chosenIndex].crystalType,
			crystalIndex = crystalsByIndex[chosenIndex].crystalIndex
		};
	}

	/// <summary>
	/// crystalData must not be null. An index that is not loaded is silently ignored.
	/// </summary>
	public void AcquireCrystal(CrystalData crystalData)
	{
		if (crystalsByIndex.ContainsKey(crystalData.crystalIndex))
		{
			crystalsByIndex[crystalData.crystalIndex].crystalCount++;
			crystalsByIndex[crystalData.crystalIndex].isNewCrystal = true;
			TotalCrystalCount++;
			ReapplyStats();
			// This stores the caller's instance, while the event receives the managed record.
			newAcquiredCrystals.Add(crystalData);
			if (this.OnCrystalAcquired != null)
			{
				this.OnCrystalAcquired(crystalsByIndex[crystalData.crystalIndex]);
			}
		}
	}

	/// <summary>
	/// Null entries are skipped. Stats are recomputed once per crystal.
	/// </summary>
	public void AcquireCrystal(CrystalData[] crystalsDataList)
	{
		for (int i = 0; i < crystalsDataList.Length; i++)
		{
			if (crystalsDataList[i] != null)
			{
				AcquireCrystal(crystalsDataList[i]);
			}
		}
	}

	public List<CrystalData> GetNewAcquiredCrystals()
	{
		// Returns a copy, so callers can iterate while more crystals arrive.
		return new List<CrystalData>(newAcquiredCrystals);
	}

	public void ResetNewAcquiredCrystals()
	{
		newAcquiredCrystals.Clear();
	}

	/// <summary>
	/// Each Stat's amount changes only while it is removed from the global system. Keep the order
	/// remove, set, add.
	/// </summary>
	public void ReapplyStats()
	{
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(amethystCrystalDamageBonus);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(emeraldCrystalDamageBonus);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(garnetCrystalDamageBonus);
		amethystCrystalDamageBonus.amount = GetCrystalBonusDamageStatAmount(CrystalType.Amethyst);
		emeraldCrystalDamageBonus.amount = GetCrystalBonusDamageStatAmount(CrystalType.Emerald);
		garnetCrystalDamageBonus.amount = GetCrystalBonusDamageStatAmount(CrystalType.Garnet);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(amethystCrystalDamageBonus);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(emeraldCrystalDamageBonus);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(garnetCrystalDamageBonus);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(amethystCrystalSetDamageMultiplier);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(emeraldCrystalSetDamageMultiplier);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(garnetCrystalSetDamageMultiplier);
		amethystCrystalSetDamageMultiplier.amount = GetCrystalSetDamageMultiplier(CrystalType.Amethyst);
		emeraldCrystalSetDamageMultiplier.amount = GetCrystalSetDamageMultiplier(CrystalType.Emerald);
		garnetCrystalSetDamageMultiplier.amount = GetCrystalSetDamageMultiplier(CrystalType.Garnet);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(amethystCrystalSetDamageMultiplier);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(emeraldCrystalSetDamageMultiplier);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(garnetCrystalSetDamageMultiplier);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(allCreatureCrystalFullSetDamageMultiplier);
		allCreatureCrystalFullSetDamageMultiplier.amount = GetCrystalFullSetDamageMultiplier();
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(allCreatureCrystalFullSetDamageMultiplier);
	}

	public int GetCrystalBonusDamageStatAmount(CrystalType type)
	{
		CrystalData[] crystalDataByType = GetCrystalDataByType(type);
		int totalCount = 0;
		for (int i = 0; i < crystalDataByType.Length; i++)
		{
			totalCount += crystalDataByType[i].crystalCount;
		}
		// For example, 7 crystals of a type with CrystalDamageIncrease 2 gives 7 × 12 = 84.
		return totalCount * (10 + MonoSingleton<GlobalStatSystem>.Instance.CrystalDamageIncrease);
	}

	/// <summary>
	/// This counts distinct owned crystals, from 0 to 10.
	/// </summary>
	public int GetCrystalSetActiveCount(CrystalType type)
	{
		CrystalData[] crystalDataByType = GetCrystalDataByType(type);
		int activeCount = 0;
		for (int i = 0; i < crystalDataByType.Length; i++)
		{
			if (crystalDataByType[i].crystalCount > 0)
			{
				activeCount++;
			}
		}
		return activeCount;
	}

	/// <summary>
	/// The lowest count in the type is the number of complete sets. Counts 3,1,2,… give 1 if the
	/// rest are at least 1. The type must be one that was loaded, or index 0 throws.
	/// </summary>
	public int GetCrystalSetCount(CrystalType type)
	{
		CrystalData[] crystalDataByType = GetCrystalDataByType(type);
		int setCount = crystalDataByType[0].crystalCount;
		for (int i = 0; i < crystalDataByType.Length; i++)
		{
			if (setCount > crystalDataByType[i].crystalCount)
			{
				setCount = crystalDataByType[i].crystalCount;
			}
		}
		return setCount;
	}

	public int GetCrystalSetDamageMultiplier(CrystalType type)
	{
		return GetCrystalSetDamageMultiplier(GetCrystalSetCount(type));
	}

	public int GetCrystalSetDamageMultiplier(int setCount)
	{
		// Each set adds 5, so 2 sets give 10.
		return setCount * 5;
	}

	/// <summary>
	/// This counts distinct owned crystals across all types, from 0 to 30.
	/// </summary>
	public int GetCrystalFullSetActiveCount()
	{
		int activeCount = GetCrystalSetActiveCount(CrystalType.Amethyst) + GetCrystalSetActiveCount(CrystalType.Emerald) + GetCrystalSetActiveCount(CrystalType.Garnet);
		return activeCount;
	}

	public int GetCrystalFullSetTotal()
	{
		return crystalsByIndex.Count;
	}

	/// <summary>
	/// The number of times every one of the 30 crystals is owned.
	/// </summary>
	public int GetCrystalFullSetCount()
	{
		return Mathf.Min(GetCrystalSetCount(CrystalType.Amethyst), GetCrystalSetCount(CrystalType.Emerald), GetCrystalSetCount(CrystalType.Garnet));
	}

	public int GetCrystalFullSetDamageMultiplier()
	{
		return GetCrystalFullSetDamageMultiplier(GetCrystalFullSetCount());
	}

	public int GetCrystalFullSetDamageMultiplier(int setCount)
	{
		return setCount * 5;
	}

	public void UnsetAllNewCrystals()
	{
		foreach (KeyValuePair<int, CrystalData> item in crystalsByIndex)
		{
			item.Value.isNewCrystal = false;
		}
	}

	/// <summary>
	/// Counts are kept. Only the stat contributions are re-registered.
	/// </summary>
	public void PrestigeReset()
	{
		ReapplyStats();
	}

	/// <summary>
	/// All ties are returned in load order. Before Load the result is empty.
	/// </summary>
	public CrystalData[] GetMaxCrystals()
	{
		List<CrystalData> maxCrystals = new List<CrystalData>();
		int maxCount = 0;
		for (int i = 0; i < allCrystalsList.Count; i++)
		{
			CrystalData crystalData = allCrystalsList[i];
			if (maxCrystals.Count == 0)
			{
				maxCount = crystalData.crystalCount;
				maxCrystals.Add(crystalData);
			}
			else if (crystalData.crystalCount > maxCount)
			{
				maxCrystals.Clear();
				maxCount = crystalData.crystalCount;
				maxCrystals.Add(crystalData);
			}
			else if (crystalData.crystalCount == maxCount)
			{
				maxCrystals.Add(crystalData);
			}
		}
		return maxCrystals.ToArray();
	}

	public CrystalData[] GetMinCrystals()
	{
		List<CrystalData> minCrystals = new List<CrystalData>();
		int minCount = 0;
		for (int i = 0; i < allCrystalsList.Count; i++)
		{
			CrystalData crystalData = allCrystalsList[i];
			if (minCrystals.Count == 0)
			{
				minCount = crystalData.crystalCount;
				minCrystals.Add(crystalData);
			}
			else if (crystalData.crystalCount < minCount)
			{
				minCrystals.Clear();
				minCount = crystalData.crystalCount;
				minCrystals.Add(crystalData);
			}
			else if (crystalData.crystalCount == minCount)
			{
				minCrystals.Add(crystalData);
			}
		}
		return minCrystals.ToArray();
	}

	/// <summary>
	/// maxCrystals must be non-empty and hold loaded indices. Both outputs are clones taken before
	/// the counts change.
	/// </summary>
	public void RerollMaxCrystalToRandom(CrystalData[] maxCrystals, out CrystalData maxCrystalUsed, out CrystalData randomCrystalAcquired)
	{
		maxCrystalUsed = RandomEx.Choice(maxCrystals).Clone();
		// The redraw loop ends only if allCrystalsList has at least two entries.
		do
		{
			randomCrystalAcquired = RandomEx.Choice(allCrystalsList).Clone();
		}
		while (randomCrystalAcquired.crystalIndex == maxCrystalUsed.crystalIndex);
		crystalsByIndex[maxCrystalUsed.crystalIndex].crystalCount--;
		TotalCrystalCount--;
		AcquireCrystal(randomCrystalAcquired);
	}

	/// <summary>
	/// If both picks are the same crystal, the decrement and the acquire cancel out in its count.
	/// </summary>
	public void RerollMaxCrystalToMinCrystal(CrystalData[] maxCrystals, CrystalData[] minCrystals, out CrystalData maxCrystalUsed, out CrystalData minCrystalAcquired)
	{
		maxCrystalUsed = RandomEx.Choice(maxCrystals).Clone();
		minCrystalAcquired = RandomEx.Choice(minCrystals).Clone();
		crystalsByIndex[maxCrystalUsed.crystalIndex].crystalCount--;
		TotalCrystalCount--;
		AcquireCrystal(minCrystalAcquired);
	}

	/// <summary>
	/// Returns the live record, so edits change manager state. Unknown indices return null.
	/// </summary>
	public CrystalData GetCrystalDataByIndex(int crystalIndex)
	{
		if (crystalsByIndex.ContainsKey(crystalIndex))
		{
			return crystalsByIndex[crystalIndex];
		}
		return null;
	}

	public string GetSaveGameData()
	{
		CrystalManagerSaveData crystalManagerSaveData = new CrystalManagerSaveData();
		crystalManagerSaveData.Crystals = new Dictionary<int, CrystalSaveData>();
		// Each entry is keyed by crystal index. Newtonsoft writes the int keys as JSON strings and
		// reads them back as ints.
		foreach (KeyValuePair<int, CrystalData> item in crystalsByIndex)
		{
			CrystalSaveData crystalSaveData = new CrystalSaveData();
			crystalSaveData.Count = item.Value.crystalCount;
			crystalSaveData.New = item.Value.isNewCrystal;
			crystalManagerSaveData.Crystals.Add(item.Key, crystalSaveData);
		}
		return JsonConvert.SerializeObject(crystalManagerSaveData);
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		CrystalManagerSaveData crystalManagerSaveData = JsonConvert.DeserializeObject<CrystalManagerSaveData>(dataString);
		TotalCrystalCount = 0;
		// Unknown indices are skipped. Crystals missing from the save keep their current counts.
		foreach (KeyValuePair<int, CrystalSaveData> crystal in crystalManagerSaveData.Crystals)
		{
			if (crystalsByIndex.ContainsKey(crystal.Key))
			{
				CrystalData crystalData = crystalsByIndex[crystal.Key];
				crystalData.crystalCount = crystal.Value.Count;
				crystalData.isNewCrystal = crystal.Value.New;
				TotalCrystalCount += crystalData.crystalCount;
			}
		}
		// The counts were set directly rather than through AcquireCrystal, so the bonuses are
		// recomputed here.
		ReapplyStats();
	}
}
