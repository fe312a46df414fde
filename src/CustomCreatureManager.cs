/*
 * The custom creature: the player's collection of parts (won from chests by rarity-weighted draws
 * from a drop set that refills when it runs empty), the creature sets completed from them, the
 * player's own creature built from the equipped parts with its slot and stats, the coop helpers'
 * creatures, the pools that spawn all of them in coop battles, and the cache of skin sale states
 * kept for offline use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Slot = CustomCreaturePartSettings.Slot;
using Rarity = CustomCreaturePartSettings.Rarity;

public class CustomCreatureManager : MonoSingleton<CustomCreatureManager>, ISaveGameDataHandler
{
	private const string SKIN_CACHE_KEY = "CACHE_SKIN";
	private const int CREATURE_POOL_INITIAL_SIZE = 10;

	/// <summary>
	/// Swarm damage percent that each completed set gives, by the rarity of its body: common 1, rare
	/// 3, legendary 10.
	/// </summary>
	private static readonly int[] SET_BONUS_DAMAGE = { 1, 3, 10 };
	private static readonly Slot[] SLOTS = { Slot.Body, Slot.ClawLeft, Slot.ClawRight, Slot.Legs };

	/// <summary>
	/// Where claws and legs attach to a body of each family.
	/// </summary>
	[Serializable]
	public class CustomCrabPoint
	{
		public Vector3 amethystClawsPosition;
		public Vector3 amethystLegsPosition;
		public Vector3 emeraldClawsPosition;
		public Vector3 emeraldLegsPosition;
		public Vector3 garnetClawsPosition;
		public Vector3 garnetLegsPosition;
	}

	public List<CustomCreaturePartSettings> partSettingsList;
	public CustomCreatureSetObject setData;
	/// <summary>
	/// Make-up of a full drop set: how many common, rare and legendary parts it holds.
	/// </summary>
	public int commonWeight;
	public int rareWeight;
	public int legendaryWeight;
	public CustomCrabPoint customCrabPoint;
	public CustomCreature customCreaturePrefab;

	private Dictionary<string, CustomCreaturePartData> partDataDict;
	private Dictionary<string, CreatureSetData> setDataDict = new Dictionary<string, CreatureSetData>();
	private List<Stat> equippedStats = new List<Stat>();
	private List<CustomCreature> activeCustomCreatures = new List<CustomCreature>();
	private ObjectPool playerPool;
	private ObjectPool shadowPool;
	private List<ObjectPool> helperPools = new List<ObjectPool>();
	private CustomCreatureSlot shadowSlot;
	private AutoSpawnCreature shadowAutoSpawn;

	public event Action PlayerCustomCreatureUpdated;
	public event Action OnNewPartsAcquired;
	public event Action OnNewSetAcquired;

	public CustomCreatureData PlayerCustomCreatureData { get; private set; }
	public CustomCreatureSlot PlayerCustomCreatureSlot { get; private set; }
	public bool HasUnlockedCustomCreature { get; private set; }
	public int CurrentCommonWeight { get; private set; }
	public int CurrentRareWeight { get; private set; }
	public int CurrentLegendaryWeight { get; private set; }
	public int ThisChestNewSetCount { get; private set; }
	public Dictionary<string, SkinCache> SkinCacheDict { get; private set; }

	public BigNumber PlayerCustomCreatureDamage { get { return PlayerCustomCreatureSlot.FinalDamage; } }
	public CustomCrabPoint GetCustomCrabPoint { get { return customCrabPoint; } }
	public bool IsDropSetEmpty { get { return CurrentCommonWeight + CurrentRareWeight + CurrentLegendaryWeight <= 0; } }
	public int TotalPartLevels { get { return PartDataDict.Values.Sum(part => part.Level); } }
	public string CurrentBonusSetDmg { get { return BonusSetDamage.ToString(); } }
	public bool HasNewBodyParts { get { return HasNewParts(Slot.Body); } }
	public bool HasNewLegParts { get { return HasNewParts(Slot.Legs); } }
	public bool HasNewLClawParts { get { return HasNewParts(Slot.ClawLeft); } }
	public bool HasNewRClawParts { get { return HasNewParts(Slot.ClawRight); } }

	private int BonusSetDamage
	{
		get { return setData.creatureSetList.Sum(set => SetCount(set) * SET_BONUS_DAMAGE[(int)set.creatureData.bodyPartSettings.rarity]); }
	}

	private Dictionary<string, CustomCreaturePartData> PartDataDict
	{
		get
		{
			if (partDataDict == null)
			{
				partDataDict = new Dictionary<string, CustomCreaturePartData>();
				foreach (var partSettings in partSettingsList)
				{
					partDataDict[partSettings.shortKey] = new CustomCreaturePartData(partSettings);
				}
			}
			return partDataDict;
		}
	}

	protected override void init()
	{
		if (setData == null)
		{
			setData = ScriptableObject.CreateInstance<CustomCreatureSetObject>();
		}
		PlayerCustomCreatureSlot = CreateSlot();
		ResetCustomCreaturePartWeights();
		SkinCacheDict = ObscuredPrefs.HasKey(SKIN_CACHE_KEY)
			? JsonConvert.DeserializeObject<Dictionary<string, SkinCache>>(ObscuredPrefs.GetString(SKIN_CACHE_KEY))
			: new Dictionary<string, SkinCache>();
		GlobalStatSystem.Instance.OnStatsChanged += type => RecalculatePlayerCustomCreatureSlot();
		SaveGameSystem.Instance.RegisterSaveGameData("CustomCreature", this);
	}

	private void Start()
	{
		if (NetworkUtils.IsConnectionReachable())
		{
			UpdateSkinCache();
		}
	}

	#region Parts

	public CustomCreaturePartSettings GetPartSettings(string shortKey)
	{
		CustomCreaturePartData partData;
		return shortKey != null && PartDataDict.TryGetValue(shortKey, out partData) ? partData.PartSettings : null;
	}

	public Dictionary<string, CustomCreaturePartData> GetAllPartsDictionary()
	{
		return PartDataDict;
	}

	public List<CustomCreaturePartData> GetCustomCreaturePartsListBySlot(Slot slot)
	{
		return partSettingsList.Where(part => part.slot == slot).Select(part => PartDataDict[part.shortKey]).ToList();
	}

	private bool HasNewParts(Slot slot)
	{
		return PartDataDict.Values.Any(part => part.IsNew && part.PartSettings.slot == slot);
	}

	public void ClearAllPartDataIsNew()
	{
		foreach (var part in PartDataDict.Values)
		{
			part.IsNew = false;
		}
	}

	/// <summary>
	/// One more copy of the part: its level rises, it is flagged new and the sets it completes are
	/// counted. With parseSave the game is saved to the server at once.
	/// </summary>
	public void AcquireNewPart(CustomCreaturePartSettings partSettings, bool parseSave = false)
	{
		var partData = PartDataDict[partSettings.shortKey];
		partData.Level++;
		partData.IsNew = true;
		UpdateSetCounts();
		UpdatePlayerCustomCreature();
		if (OnNewPartsAcquired != null)
		{
			OnNewPartsAcquired();
		}
		if (parseSave)
		{
			MonoSingleton<GameManager>.Instance.SaveGame(saveToServerIfPossible: true);
		}
	}

	/// <summary>
	/// Draws a rarity with the given weights, takes that rarity out of the drop set and returns one
	/// of its parts at random (any part when the rarity has none; null when there are no parts).
	/// </summary>
	public CustomCreaturePartSettings GetRandomCustomCreaturePartSettings(int legendaryWeight, int rareWeight, int commonWeight)
	{
		int roll = UnityEngine.Random.Range(0, legendaryWeight + rareWeight + commonWeight);
		Rarity rarity = roll < legendaryWeight ? Rarity.Legendary : roll < legendaryWeight + rareWeight ? Rarity.Rare : Rarity.Common;
		switch (rarity)
		{
		case Rarity.Legendary: CurrentLegendaryWeight = Mathf.Max(CurrentLegendaryWeight - 1, 0); break;
		case Rarity.Rare: CurrentRareWeight = Mathf.Max(CurrentRareWeight - 1, 0); break;
		default: CurrentCommonWeight = Mathf.Max(CurrentCommonWeight - 1, 0); break;
		}

		var parts = partSettingsList.Where(part => part.rarity == rarity).ToList();
		if (parts.Count == 0)
		{
			parts = partSettingsList;
		}
		return parts.Count > 0 ? parts[UnityEngine.Random.Range(0, parts.Count)] : null;
	}

	public void ResetCustomCreaturePartWeights()
	{
		CurrentCommonWeight = commonWeight;
		CurrentRareWeight = rareWeight;
		CurrentLegendaryWeight = legendaryWeight;
	}

	#endregion

	#region Sets

	public Dictionary<string, CreatureSetData> GetCreatureSetNoDict()
	{
		return setDataDict;
	}

	public void ResetThisChestNewSetCount()
	{
		ThisChestNewSetCount = 0;
	}

	public void ClearAllSetDataIsNew()
	{
		foreach (var set in setDataDict.Values)
		{
			set.isNew = false;
		}
	}

	/// <summary>
	/// A set is complete as many times as its scarcest part has copies.
	/// </summary>
	private int SetCount(CreatureSet set)
	{
		return SLOTS.Min(slot => {
			var partSettings = set.creatureData.GetPartSettingsBySlot(slot);
			return partSettings == null ? 0 : PartDataDict[partSettings.shortKey].Level;
		});
	}

	private void UpdateSetCounts()
	{
		bool hasNewSet = false;
		foreach (var set in setData.creatureSetList)
		{
			CreatureSetData data;
			if (!setDataDict.TryGetValue(set.shortKey, out data))
			{
				data = setDataDict[set.shortKey] = new CreatureSetData { shortKey = set.shortKey };
			}
			int count = SetCount(set);
			if (count > data.noOfSet)
			{
				ThisChestNewSetCount += count - data.noOfSet;
				data.isNew = true;
				hasNewSet = true;
			}
			data.noOfSet = count;
		}
		if (hasNewSet && OnNewSetAcquired != null)
		{
			OnNewSetAcquired();
		}
	}

	#endregion

	#region Player Custom Creature

	/// <summary>
	/// The first unlock gives the player the parts of their creature, a random one of common parts
	/// (chosen already when the coop tutorial fights with it), when there are parts to make one.
	/// </summary>
	public void UnlockPlayerCustomCreature()
	{
		HasUnlockedCustomCreature = true;
		PlayerCustomCreatureSlot.Unlock();
		ChooseStarterCreature();
		foreach (var slot in SLOTS)
		{
			var partSettings = PlayerCustomCreatureData == null ? null : PlayerCustomCreatureData.GetPartSettingsBySlot(slot);
			if (partSettings != null && !PartDataDict[partSettings.shortKey].IsUnlocked)
			{
				AcquireNewPart(partSettings);
			}
		}
		UpdatePlayerCustomCreature();
	}

	private void ChooseStarterCreature()
	{
		var starter = RandomCreatureData(Rarity.Common);
		if (PlayerCustomCreatureData == null && IsComplete(starter))
		{
			PlayerCustomCreatureData = starter;
		}
	}

	/// <summary>
	/// Only an owned part can be equipped, and only once the creature exists.
	/// </summary>
	public void EquipPart(CustomCreaturePartData partData)
	{
		if (PlayerCustomCreatureData == null || !partData.IsUnlocked)
		{
			return;
		}
		PlayerCustomCreatureData.SetPartSettings(partData.PartSettings);
		UpdatePlayerCustomCreature();
	}

	private bool IsComplete(CustomCreatureData data)
	{
		return SLOTS.All(slot => data.GetPartSettingsBySlot(slot) != null);
	}

	public CustomCreatureData RandomCreatureData()
	{
		return RandomCreatureData(null);
	}

	private CustomCreatureData RandomCreatureData(Rarity? rarity)
	{
		var data = new CustomCreatureData();
		foreach (var slot in SLOTS)
		{
			var parts = partSettingsList.Where(part => part.slot == slot && (rarity == null || part.rarity == rarity)).ToList();
			if (parts.Count > 0)
			{
				data.SetPartSettings(parts[UnityEngine.Random.Range(0, parts.Count)]);
			}
		}
		return data;
	}

	/// <summary>
	/// The equipped parts' bonuses (at their levels) go to the slot, whose level is the total of
	/// all part levels.
	/// </summary>
	private void UpdatePlayerCustomCreature()
	{
		foreach (var stat in equippedStats)
		{
			PlayerCustomCreatureSlot.RemoveStat(stat);
		}
		equippedStats.Clear();
		if (PlayerCustomCreatureData != null)
		{
			foreach (var slot in SLOTS)
			{
				var partSettings = PlayerCustomCreatureData.GetPartSettingsBySlot(slot);
				if (partSettings != null)
				{
					equippedStats.AddRange(PartDataDict[partSettings.shortKey].StatBonus);
				}
			}
		}
		foreach (var stat in equippedStats)
		{
			PlayerCustomCreatureSlot.AddStat(stat);
		}
		PlayerCustomCreatureSlot.SetLevel(TotalPartLevels);
		RecalculatePlayerCustomCreatureSlot();
		if (PlayerCustomCreatureUpdated != null)
		{
			PlayerCustomCreatureUpdated();
		}
	}

	/// <summary>
	/// Damage grows with the slot's level (all part levels). Chance, dodge, critical damage and speed
	/// bonuses of custom creatures come in hundredths of a percent; the completed sets add their
	/// swarm damage.
	/// </summary>
	private void RecalculatePlayerCustomCreatureSlot()
	{
		var slot = PlayerCustomCreatureSlot;
		var stats = GlobalStatSystem.Instance;
		slot.FinalDamage = slot.BaseDamage * slot.Level * (1.0 + (slot.DamageIncrease + stats.CustomCreatureDamageIncrease + BonusSetDamage) / 100.0);
		slot.FinalCriticalChance = slot.BaseCriticalChance + slot.CriticalChanceIncrease + stats.CustomCreatureCriticalChanceIncrease / 100;
		slot.FinalCriticalDamage = slot.BaseCriticalDamage + slot.CriticalDamageIncrease + stats.CustomCreatureCriticalDamageIncrease / 100;
		slot.FinalDodgeChance = slot.BaseDodge + slot.DodgeChanceIncrease + stats.CustomCreatureDodgeChanceIncrease / 100;
		slot.FinalSpeed = slot.BaseSpeed * (1f + (slot.SpeedIncrease + stats.CustomCreatureSpeedIncrease / 100f) / 100f);
		slot.FinalDamageVsBoss = slot.DamageVsBoss + stats.CustomCreatureDamageVsBoss;
		slot.TriggerStatsRecalculated();
	}

	private CustomCreatureSlot CreateSlot()
	{
		var slot = new CustomCreatureSlot();
		slot.BaseSetting = CreatureSettings.Instance.customCrabBaseSetting;
		slot.CreatureType = UpgradeSystem.CreatureUpgradeType.CustomCreature;
		return slot;
	}

	#endregion

	#region Coop

	/// <summary>
	/// A helper fights with the base stats of a custom creature, its damage scaled by its player
	/// level and the ally bonus. A helper whose creature cannot be read gets a random one.
	/// </summary>
	public void InitNewCoopHelper(CoopManager.CoopHelper helper, int playerLevel, string customCrabData)
	{
		var slot = CreateSlot();
		slot.FinalDamage = slot.BaseDamage * playerLevel * (1.0 + GlobalStatSystem.Instance.AllyCustomCreatureDamageIncrease / 100.0);
		slot.FinalSpeed = slot.BaseSpeed;
		slot.FinalCriticalChance = slot.BaseCriticalChance;
		slot.FinalCriticalDamage = slot.BaseCriticalDamage;
		slot.FinalDodgeChance = slot.BaseDodge;
		slot.Unlock();
		var data = string.IsNullOrEmpty(customCrabData) ? null : JsonConvert.DeserializeObject<CustomCreatureData>(customCrabData);
		if (data == null || !IsComplete(data))
		{
			data = RandomCreatureData();
		}
		helper.Init(slot, data, playerLevel);
	}

	public void AddActiveCustomCreature(CustomCreature creature)
	{
		if (!activeCustomCreatures.Contains(creature))
		{
			activeCustomCreatures.Add(creature);
		}
	}

	public void RemoveActiveCustomCreature(CustomCreature creature)
	{
		activeCustomCreatures.Remove(creature);
	}

	public void KillAllActiveCustomCreatures()
	{
		foreach (var creature in activeCustomCreatures.ToArray())
		{
			creature.Die();
		}
		activeCustomCreatures.Clear();
	}

	public IEnumerator CreatePlayerCustomCreaturePool()
	{
		ChooseStarterCreature();
		playerPool = CreatePool("PlayerCustomCreature", PlayerCustomCreatureSlot, PlayerCustomCreatureData);
		yield return StartCoroutine(playerPool.LoadAsyncCoroutine());
	}

	public IEnumerator CreateHelperCustomCreaturePool(List<CoopManager.CoopHelper> helpers)
	{
		for (int i = 0; i < helpers.Count; i++)
		{
			var pool = CreatePool("HelperCustomCreature" + i, helpers[i].CustomCreatureSlot, helpers[i].CustomCreatureData);
			helperPools.Add(pool);
			yield return StartCoroutine(pool.LoadAsyncCoroutine());
		}
	}

	/// <summary>
	/// The shadow slot copies the player's final stats; CustomCreatureAutoSpawn is its spawns per
	/// minute.
	/// </summary>
	public void CreateShadowCustomCreatureSlot()
	{
		shadowSlot = CreateSlot();
		shadowSlot.LoadSaveGameDataClass(PlayerCustomCreatureSlot.GetSaveGameDataClass());
		shadowSlot.minSpawnInterval = shadowSlot.maxSpawnInterval = 60f / GlobalStatSystem.Instance.CustomCreatureAutoSpawn;
		shadowSlot.Unlock();
	}

	/// <summary>
	/// Shadows are translucent clones of the player's creature, spawned in the coop spawn area while
	/// auto spawns are enabled.
	/// </summary>
	public IEnumerator CreateShadowCustomCreaturePool()
	{
		shadowPool = CreatePool("ShadowCustomCreature", shadowSlot, PlayerCustomCreatureData);
		yield return StartCoroutine(shadowPool.LoadAsyncCoroutine());
		shadowAutoSpawn = gameObject.AddComponent<AutoSpawnCreature>();
		shadowAutoSpawn.slot = shadowSlot;
		shadowAutoSpawn.objectPool = shadowPool;
		shadowAutoSpawn.autoSpawnArea = MonoSingleton<CoopGameManager>.Instance.autoSpawnArea;
		shadowAutoSpawn.spawnCreatureFunction = (position, pool) => Spawn(pool, position, true);
		shadowAutoSpawn.enabled = false;
	}

	public void DestroyPlayerCustomCreaturePool()
	{
		ObjectPoolManager.Instance.DestroyPoolImmediate(playerPool);
		playerPool = null;
	}

	public void DestroyHelperCustomCreaturePool()
	{
		foreach (var pool in helperPools)
		{
			ObjectPoolManager.Instance.DestroyPoolImmediate(pool);
		}
		helperPools.Clear();
	}

	public void DestroyShadowCustomCreatureSlot()
	{
		shadowSlot = null;
	}

	public void DestroyShadowCustomCreaturePool()
	{
		ObjectPoolManager.Instance.DestroyPoolImmediate(shadowPool);
		shadowPool = null;
		if (shadowAutoSpawn != null)
		{
			Destroy(shadowAutoSpawn);
			shadowAutoSpawn = null;
		}
	}

	public void EnableAllAutoSpawns()
	{
		if (shadowAutoSpawn != null)
		{
			shadowAutoSpawn.enabled = true;
		}
	}

	public void DisableAllAutoSpawns()
	{
		if (shadowAutoSpawn != null)
		{
			shadowAutoSpawn.enabled = false;
		}
	}

	public CustomCreature SpawnPlayerCustomCreature(Vector3 spawnPosition)
	{
		return Spawn(playerPool, spawnPosition, false);
	}

	public CustomCreature SpawnHelperCustomCreature(Vector3 spawnPosition, int helperIndex)
	{
		return Spawn(helperPools[helperIndex], spawnPosition, false);
	}

	private CustomCreature Spawn(ObjectPool pool, Vector3 position, bool isClone)
	{
		var creature = pool.RequestObject().GetComponent<CustomCreature>();
		creature.transform.position = position;
		creature.isClone = isClone;
		creature.RetargetMonster(MonoSingleton<CoopGameManager>.Instance.ActiveMonster, true);
		creature.gameObject.SetActive(true);
		return creature;
	}

	/// <summary>
	/// Each pooled creature is assembled once, when made, for its slot and data.
	/// </summary>
	private ObjectPool CreatePool(string poolName, CustomCreatureSlot slot, CustomCreatureData data)
	{
		return ObjectPoolManager.Instance.CreatePool(poolName, customCreaturePrefab.gameObject, MonoSingleton<CoopGameManager>.Instance.coopContainerTransform,
			CREATURE_POOL_INITIAL_SIZE, ObjectPool.GrowMode.AutoGrow, true, creatureObject => {
				var creature = creatureObject.GetComponent<CustomCreature>();
				creature.OriginCreatureSlot = slot;
				creature.AssembleCustomCreature(data);
			}, true, false);
	}

	#endregion

	/// <summary>
	/// Online, remembers for each event skin whether it can be bought now, so the shop can tell
	/// offline.
	/// </summary>
	private void UpdateSkinCache()
	{
		foreach (var skin in CreatureSettings.Instance.evmevanCrabSetting.skinDataList)
		{
			if (!string.IsNullOrEmpty(skin.eventCode))
			{
				bool isNotForSale = skin.isNotForSale && (skin.isReserved || MonoSingleton<EventsManager>.Instance.CheckIsEventActive(skin.eventCode)
					|| MonoSingleton<EventsManager>.Instance.CheckIsEventFromTheFuture(skin.eventCode));
				SkinCacheDict[skin.eventCode] = new SkinCache(skin.eventCode, isNotForSale);
			}
		}
		ObscuredPrefs.SetString(SKIN_CACHE_KEY, JsonConvert.SerializeObject(SkinCacheDict));
	}

	#region Save

	public string GetSaveGameData()
	{
		var data = PlayerCustomCreatureData;
		return JsonConvert.SerializeObject(new CustomCreatureManagerSaveData {
			Creature = data == null ? null : new CustomCreatureSaveData { Body = data.Body, ClawLeft = data.ClawLeft, ClawRight = data.ClawRight, Legs = data.Legs },
			Parts = PartDataDict.Values.Where(part => part.Level > 0 || part.IsNew)
				.Select(part => new CustomCreaturePartSaveData { Key = part.PartSettings.shortKey, Lvl = part.Level, New = part.IsNew }).ToList(),
			UnlockKing = HasUnlockedCustomCreature,
			ComWeight = CurrentCommonWeight,
			RareWeight = CurrentRareWeight,
			LegWeight = CurrentLegendaryWeight,
			creatureSets = setDataDict.Values.ToList(),
		});
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		var saveData = JsonConvert.DeserializeObject<CustomCreatureManagerSaveData>(dataString);
		HasUnlockedCustomCreature = saveData.UnlockKing;
		CurrentCommonWeight = saveData.ComWeight;
		CurrentRareWeight = saveData.RareWeight;
		CurrentLegendaryWeight = saveData.LegWeight;
		foreach (var part in PartDataDict.Values)
		{
			part.Level = 0;
			part.IsNew = false;
		}
		foreach (var partSave in saveData.Parts ?? new List<CustomCreaturePartSaveData>())
		{
			CustomCreaturePartData partData;
			if (PartDataDict.TryGetValue(partSave.Key, out partData))
			{
				partData.Level = partSave.Lvl;
				partData.IsNew = partSave.New;
			}
		}
		setDataDict.Clear();
		foreach (var set in saveData.creatureSets ?? new List<CreatureSetData>())
		{
			setDataDict[set.shortKey] = set;
		}
		var creature = saveData.Creature;
		PlayerCustomCreatureData = creature == null ? null
			: new CustomCreatureData { Body = creature.Body, ClawLeft = creature.ClawLeft, ClawRight = creature.ClawRight, Legs = creature.Legs };
		if (HasUnlockedCustomCreature)
		{
			PlayerCustomCreatureSlot.Unlock();
		}
		UpdatePlayerCustomCreature();
	}

	#endregion
}
