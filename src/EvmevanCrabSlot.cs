using UnityEngine;

public class EvmevanCrabSlot : SpecialCreatureSlot
{
	public virtual int DamageMultiplier => ((EvmevanCrabBaseSetting)BaseSetting).damageMultiplier;

	public virtual float SpawnIntervalReduction => ((EvmevanCrabBaseSetting)BaseSetting).spawnIntervalReduction;

	public override bool IsLocked => base.IsLocked;

	public override void Unlock()
	{
		base.Unlock();
		// Unlocking always grants the BASE skin. It is selected only if no skin is selected yet.
		UnlockSkin("BASE");
		if (string.IsNullOrEmpty(SelectedSkin))
		{
			SelectSkin("BASE");
		}
	}

	public override void RecalculateStats()
	{
		base.RecalculateStats();
		// Interval minus (upgrade level / 100) × reduction, never below 2 s. Example: interval 10,
		// level term 3, reduction 1 gives 7.
		FinalSpawnInterval = Mathf.Max(SpawnInterval - (float)(PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() / 100) * SpawnIntervalReduction, 2f);
		if (MonoSingleton<GlobalStatSystem>.Instance.EvmevanCrabSpawnSpeedIncrease > 0)
		{
			// The bonus is capped at 50%. Example: 30 turns 7 into 4.9. The result is kept between
			// 1 s and SpawnInterval.
			float speedBonus = Mathf.Clamp(MonoSingleton<GlobalStatSystem>.Instance.EvmevanCrabSpawnSpeedIncrease / 100f, 0f, 0.5f);
			FinalSpawnInterval = Mathf.Clamp(FinalSpawnInterval - FinalSpawnInterval * speedBonus, 1f, SpawnInterval);
		}
		// Damage is average damage × multiplier × (1 + skill tree % / 100). Multiplier 5 with 20%
		// gives 6× average damage.
		FinalDamage = PlayerCreatureSystem.Instance.AverageDamage * DamageMultiplier * (1f + MonoSingleton<GlobalStatSystem>.Instance.SpecialCreatureSkillTreeDamageIncrease / 100f);
		// The remaining stats copy the player's creature averages.
		FinalCriticalChance = PlayerCreatureSystem.Instance.AverageCriticalChance;
		FinalCriticalDamage = PlayerCreatureSystem.Instance.AverageCriticalDamage;
		FinalDodgeChance = PlayerCreatureSystem.Instance.AverageDodgeChance;
		FinalSpeed = PlayerCreatureSystem.Instance.AverageSpeed;
		FinalDamageVsBoss = PlayerCreatureSystem.Instance.AverageDamageVsBoss;
	}

	public override void LoadSaveGameData(int versionNumber, string dataString)
	{
		base.LoadSaveGameData(versionNumber, dataString);
		// Saves older than 12 get BASE unlocked and selected when the slot is unlocked.
		if (!IsLocked && versionNumber < 12)
		{
			UnlockSkin("BASE");
			SelectSkin("BASE");
		}
		// Saves older than 19 drop BASE from a locked slot.
		if (versionNumber < 19 && IsLocked && UnlockedSkins.Contains("BASE"))
		{
			UnlockedSkins.Remove("BASE");
		}
	}
}
