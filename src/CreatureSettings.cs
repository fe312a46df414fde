/*
 * Holds the creature roster: records for a creature's prefab and thumbnail, its skills and its
 * skins, and a CreatureSettings asset that lists player and auto creature slots along with digging
 * and crab tuning. CreatureSettings is a lazy singleton. Instance returns the asset that
 * registered itself in OnEnable, or loads Settings/CreatureSettings from Resources on first
 * access.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[System.Serializable]
public class CreatureData
{
	/// <summary>
	/// FormerlySerializedAs lets data serialized under the capitalized names load into these
	/// renamed fields.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("Name")]
	public string name;
	public string shortKey;
	[UnityEngine.Serialization.FormerlySerializedAs("Creature")]
	public GameObject creature;
	[UnityEngine.Serialization.FormerlySerializedAs("UpgradeThumbnail")]
	public tk2dSpriteData upgradeThumbnail;
}

[System.Serializable]
public class CreatureSkill
{
	public string shortKey;

	public int levelRequirement;
	public tk2dSpriteData activeSprite;
	public Stat statBonus;
		
	public string Name
	{
		get
		{
			// Unlike the other lookups, shortKey is the whole key here, with no prefix or suffix,
			// and it is read from the AutoCreatures sheet.
			return Language.Get(shortKey, "AutoCreatures");
		}
	}
}

[System.Serializable]
public class CreatureSkinData
{
	public string eventCode;
	public bool isNotForSale;
	public bool isReserved;

	public int cost;
	public tk2dSpriteData upgradeThumbnail;
	public tk2dSpriteData unlockedSpriteData;
	public tk2dSpriteData lockedSpriteData;
	
	public string animationClipName;
	
	public string name;
	
	public string nameKey;
	public string descriptionKey;
}

public class CreatureSettings : ScriptableObject
{
	public PlayerCreatureSlotBaseSetting[] PlayerCreatures;
	public AutoCreatureSlotBaseSetting[] AutoCreatures;

	public int playerCreatureBonusRelicLevel;
	public int autoCreatureEvolveLevel;

	public int autoCreatureDiggingLevel;
	public float autoCreatureDiggingTime;

	public EvmevanCrabBaseSetting evmevanCrabSetting;
	public EvmevanCrabBaseSetting miniEvmevanCrabSetting;

	public CreatureSlotBaseSetting customCrabBaseSetting;

	#region Singleton
	
	private static CreatureSettings instance;
	
	public static CreatureSettings Instance
	{
		get
		{
			// Resources.Load yields null if no CreatureSettings asset is at that path. In that
			// case Instance returns null and tries the load again on the next access.
			if (instance == null)
			{
				instance = LoadFromResources();
			}
			
			return instance;
		}
	}
	
	private static CreatureSettings LoadFromResources()
	{
		return Resources.Load("Settings/CreatureSettings") as CreatureSettings;
	}
	
	public void OnEnable()
	{
		// The first enabled asset is kept. A second enabled copy is only logged and never replaces
		// it.
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("Already has an instance!");
		}
	}
	
	#endregion
}
