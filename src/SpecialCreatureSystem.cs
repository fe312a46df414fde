/*
 * Holds the two special crab slots in a lazily created singleton that registers itself for saving
 * under "Special". Init builds the slots, binds each to its settings and has CreatureSpawnManager
 * set up auto-spawning, and CreatureType values map to fixed slot indices. Skins unlock across
 * both slots together, and loading older saves copies the big crab's skins to the mini one.
 */
using UnityEngine;
using com.ootii.Messages;

public class SpecialCreatureSystem : CreatureSystem
{
	private static SpecialCreatureSystem instance;

	public enum CreatureType
	{
		EvmevanCrab = 1,
		MiniEvmevanCrab = 2,
	}

	/// <summary>
	/// Every read calls Init, so the first access builds and registers the instance.
	/// </summary>
	public static SpecialCreatureSystem Instance {
		get {
			Init();
			return instance;
		}
	}
	
	/// <summary>
	/// Only drops the reference; the next Instance read builds and registers a new system.
	/// </summary>
	public static void DestroyInstance()
	{
		instance = null;
	}

	public static void Init()
	{
		if(instance == null)
		{
			instance = new SpecialCreatureSystem();
			instance.ResetCreatureSlots();
			SaveGameSystem.Instance.RegisterSaveGameData("Special", instance);
		}
	}

	/// <summary>
	/// Slot 0 holds the crab and slot 1 the mini crab, an order that GetCreatureSlotByCreatureType
	/// and LoadSaveGameData rely on. Both are EvmevanCrabSlot and differ only by BaseSetting.
	/// </summary>
	public void ResetCreatureSlots()
	{
		var creatureSettings = CreatureSettings.Instance;

		CreatureSlots = new CreatureSlot[2];

		CreatureSlots[0] = new EvmevanCrabSlot();
		CreatureSlots[0].CreatureType = UpgradeSystem.CreatureUpgradeType.SpecialCreature;
		CreatureSlots[0].BaseSetting = creatureSettings.evmevanCrabSetting;

		CreatureSlots[1] = new EvmevanCrabSlot();
		CreatureSlots[1].CreatureType = UpgradeSystem.CreatureUpgradeType.SpecialCreature;
		CreatureSlots[1].BaseSetting = creatureSettings.miniEvmevanCrabSetting;

		MonoSingleton<CreatureSpawnManager>.Instance.CreateAutoSpawn(CreatureSlots[0] as SpecialCreatureSlot, false);
		MonoSingleton<CreatureSpawnManager>.Instance.CreateAutoSpawn(CreatureSlots[1] as SpecialCreatureSlot, false);
	}

	/// <summary>
	/// Stats are recalculated before the event fires, so listeners see the new values.
	/// </summary>
	public override void RecalculateCreatureSlotStats(CreatureSlot slot)
	{
		(slot as SpecialCreatureSlot).RecalculateStats();
		slot.TriggerStatsRecalculated();
	}

	public void UnlockCreatureSlot(CreatureType creatureType)
	{
		base.UnlockCreatureSlot(GetCreatureSlotByCreatureType(creatureType));
	}

	/// <summary>
	/// Values other than the two enum members return null.
	/// </summary>
	public SpecialCreatureSlot GetCreatureSlotByCreatureType(CreatureType creatureType)
	{
		SpecialCreatureSlot specialCreatureSlot = null;
		switch (creatureType)
		{
		case CreatureType.EvmevanCrab:
			specialCreatureSlot = CreatureSlots[0] as SpecialCreatureSlot;
			break;	

		case CreatureType.MiniEvmevanCrab:
			specialCreatureSlot = CreatureSlots[1] as SpecialCreatureSlot;
			break;
		}

		return specialCreatureSlot;
	}

	/// <summary>
	/// Every slot unlocks the skin and selects it at once.
	/// </summary>
	public void UnlockSpecialSkins(string skinName)
	{
		for(int i = 0; i < CreatureSlots.Length; ++i)
		{
			var slot = CreatureSlots[i] as SpecialCreatureSlot;
			slot.UnlockSkin(skinName);
			slot.SelectSkin(skinName);
		}
	}

	public void PrestigeReset()
	{
		RecalculateAllCreatureSlotStats();
	}

	public override string GetSaveGameData()
	{
		return base.GetSaveGameData();
	}

	public override void LoadSaveGameData(int versionNumber, string dataString)
	{
		base.LoadSaveGameData(versionNumber, dataString);

		// After the base load fills both slots, saves older than version 39 get the big crab's
		// unlocked skins copied to the mini crab.
		if(versionNumber < 39)
		{
			var evmevanCrabSlot = CreatureSlots[0] as SpecialCreatureSlot;
			var miniEvmevanCrabSlot = CreatureSlots[1] as SpecialCreatureSlot;
			for(int i = 0; i < evmevanCrabSlot.UnlockedSkins.Count; ++i)
			{
				miniEvmevanCrabSlot.UnlockSkin(evmevanCrabSlot.UnlockedSkins[i]);
			}
		}
	}
}
