using Newtonsoft.Json;
using System;
using UnityEngine;

/// <summary>
/// Auto-spawning creature slot. It unlocks skills by level, can evolve once, and adds the skill
/// count and evolved flag to the base save data.
/// </summary>
public class AutoCreatureSlot : CreatureSlot, IAutoSpawnCreatureSlot
{
	public enum DiggingState
	{
		Locked,
		Available,
		InProgress,
		Completed
	}

	private const string LOCALIZATION_SHEET_NAME = "AutoCreatures";

	public int CurrentSkillUnlock;

	private int evolveLevel;

	public float FinalSpawnInterval;

	public BigNumber FinalDPS;

	public BigNumber FinalDPSBeforeSkill;

	public AutoCreatureSlot()
	{
		IsEvolved = false;
		CurrentDiggingState = DiggingState.Locked;
	}

	public float SpawnInterval
	{
		get
		{
			return ((AutoCreatureSlotBaseSetting)base.BaseSetting).spawnInterval;
		}
	}

	public bool IsEvolved { get; private set; }

	public int EvolveLevel
	{
		get
		{
			return evolveLevel;
		}
	}

	public bool IsEvolveRequirementMet
	{
		get
		{
			// Evolving is offered only while not yet evolved and once Level reaches evolveLevel.
			if (!IsEvolved && base.Level >= evolveLevel)
			{
				return true;
			}
			return false;
		}
	}

	public override bool UseAlternateDamageFormula
	{
		get
		{
			return IsEvolved;
		}
	}

	public override bool UseAlternateCostFormula
	{
		get
		{
			return IsEvolved;
		}
	}

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
	}

	public float DiggingStartTime { get; private set; }

	public DateTime? DiggingStartDateTime { get; private set; }

	public DiggingState CurrentDiggingState { get; private set; }

	public bool IsDiggingAvailable
	{
		get
		{
			return false;
		}
	}

	public float DiggingRemainingTime
	{
		get
		{
			// Counts down on realtimeSinceStartup and is clamped to [0, digging time]. For
			// example, with a digging time of 60 started at 100, the value at 130 is 30.
			return Mathf.Clamp(DiggingStartTime + CreatureSettings.Instance.autoCreatureDiggingTime - Time.realtimeSinceStartup, 0f, CreatureSettings.Instance.autoCreatureDiggingTime);
		}
	}

	public CreatureSkill[] CreatureSkills
	{
		get
		{
			if (base.BaseSetting != null)
			{
				return ((AutoCreatureSlotBaseSetting)base.BaseSetting).skills;
			}
			return null;
		}
	}

	public CreatureSkill NextCreatureSkill
	{
		get
		{
			// CurrentSkillUnlock is both the number of unlocked skills and the index of the next
			// one. The result is null once every skill is unlocked.
			if (CreatureSkills.Length > CurrentSkillUnlock)
			{
				return CreatureSkills[CurrentSkillUnlock];
			}
			return null;
		}
	}

	/// <summary>
	/// Returns -1 when no skill remains.
	/// </summary>
	public int NextCreatureSkillLevelRequirement
	{
		get
		{
			if (NextCreatureSkill != null)
			{
				if (!IsEvolved)
				{
					return NextCreatureSkill.levelRequirement;
				}
				// After evolving, each threshold is shifted by evolveLevel. For example, a
				// requirement of 10 with evolveLevel 50 becomes 60.
				return NextCreatureSkill.levelRequirement + evolveLevel;
			}
			return -1;
		}
	}

	public bool IsNextSkillRequirementMet
	{
		get
		{
			if (NextCreatureSkill != null)
			{
				if (NextCreatureSkillLevelRequirement <= (int)base.Level)
				{
					return true;
				}
				return false;
			}
			return false;
		}
	}

	public override string CreatureName
	{
		get
		{
			string idName = $"autocreature_{base.Id}_{"name"}";
			return Language.Get(idName, "AutoCreatures");
		}
	}

	public override string CreatureDescription
	{
		get
		{
			string idName = $"autocreature_{base.Id}_{"desc"}";
			return Language.Get(idName, "AutoCreatures");
		}
	}

	public float AutoSpawnInterval
	{
		get
		{
			return FinalSpawnInterval;
		}
	}

	public bool IsAutoSpawnEnabled
	{
		get
		{
			return IsEnabled;
		}
	}

	public override void Upgrade(int levels)
	{
		bool wasLocked = false;
		// Level is read before base.Upgrade changes it, so Unlock runs only on the first upgrade
		// from level 0.
		if (base.Level == 0)
		{
			wasLocked = true;
		}
		base.Upgrade(levels);
		if (wasLocked)
		{
			Unlock();
		}
	}

	public void SetEvolveLevel(int evolveLevel)
	{
		this.evolveLevel = evolveLevel;
	}

	/// <summary>
	/// Removes the stat bonus of every skill and resets the unlock count, so skills must be
	/// unlocked again against the shifted thresholds.
	/// </summary>
	public void Evolve()
	{
		for (int i = 0; i < CreatureSkills.Length; i++)
		{
			RemoveStat(CreatureSkills[i].statBonus);
		}
		CurrentSkillUnlock = 0;
		// Set before Upgrade(1), so both alternate-formula flags already read true during that
		// upgrade.
		IsEvolved = true;
		Upgrade(1);
	}

	private void SetDiggingState(DiggingState newState)
	{
	}

	public void StartDig()
	{
	}

	public void CollectDigReward()
	{
	}

	private void CheckDiggingStatus()
	{
	}

	public override string GetSaveGameData()
	{
		// Round-trips the base JSON through AutoCreatureSlotSaveData to add Skill and Evol. Base
		// fields survive only if that type declares them.
		AutoCreatureSlotSaveData autoCreatureSlotSaveData = JsonConvert.DeserializeObject<AutoCreatureSlotSaveData>(base.GetSaveGameData());
		autoCreatureSlotSaveData.Skill = CurrentSkillUnlock;
		autoCreatureSlotSaveData.Evol = IsEvolved;
		return JsonConvert.SerializeObject(autoCreatureSlotSaveData);
	}

	public override void LoadSaveGameData(int versionNumber, string dataString)
	{
		base.LoadSaveGameData(versionNumber, dataString);
		// A loaded slot above level 0 is marked unlocked directly, without calling Unlock.
		if (base.Level > 0)
		{
			isLocked = false;
		}
		AutoCreatureSlotSaveData autoCreatureSlotSaveData = JsonConvert.DeserializeObject<AutoCreatureSlotSaveData>(dataString);
		CurrentSkillUnlock = autoCreatureSlotSaveData.Skill;
		IsEvolved = autoCreatureSlotSaveData.Evol;
		// Skill bonuses are not saved as stats. They are re-added from the first
		// CurrentSkillUnlock skills on every load, so Skill must not exceed the skills array
		// length.
		for (int i = 0; i < CurrentSkillUnlock; i++)
		{
			AddStat(CreatureSkills[i].statBonus);
		}
		// Raised only after all state is restored, so listeners read the loaded values.
		TriggerCreatureChanged();
	}
}
