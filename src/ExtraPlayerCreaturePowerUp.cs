/*
 * Gives the player one extra creature and a skill-damage increase through the global stat system
 * while the ability runs, plus one effect that depends on the chosen talent. ActivateInternal
 * copies the selected talent into currentInstanceTalent and adds the stats. Deactivate and
 * PrestigeReset decide what to undo from that copy, so cleanup matches what was added even if
 * selectedTalent changes mid-activation. The same Stat instances are added and later removed, so
 * every AddStat must be paired with a RemoveStat.
 */
using UnityEngine;

public class ExtraPlayerCreaturePowerUp : PowerUp
{
	public enum Talent
	{
		None,
		ThirdTapExtraCrab,
		IncreasedDuration,
		Shield,
		SpeedBoost
	}

	/// <summary>
	/// Amount carried by the ExtraPlayerCreature stat: one extra creature per activation.
	/// </summary>
	private const int EXTRA_CRAB_AMOUNT = 1;
	public Talent selectedTalent = Talent.None;
	public int damageIncreaseBase = 0;
	public int damageIncreasePerLevel = 0;
	public float talentIncreasedDurationMultiplier = 0.0f;
	public int talentSpeedMultiplier = 0;
	/// <summary>
	/// Talent in force for the running activation, so removal and the spawn handler agree with what
	/// ActivateInternal did.
	/// </summary>
	private Talent currentInstanceTalent = Talent.None;
	private Stat extraPlayerCreatureBuff;
	private Stat increasedDamageBuff;
	/// <summary>
	/// Player creature spawns since the last bonus spawn. It is reset at activation and after each
	/// bonus.
	/// </summary>
	private int spawnCount = 0;
	private Stat talentBubbleShieldBuff;
	private Stat talentSpeedBuff;
	private Stat activatedCount;

	protected override bool Init ()
	{
		if (base.Init ())
		{
			extraPlayerCreatureBuff = new Stat ();
			extraPlayerCreatureBuff.type = Stat.Type.ExtraPlayerCreature;
			extraPlayerCreatureBuff.amount = EXTRA_CRAB_AMOUNT;

			increasedDamageBuff = new Stat ();
			increasedDamageBuff.type = Stat.Type.AllPlayerCreatureSkillDamageIncrease;

			talentBubbleShieldBuff = new Stat ();
			talentBubbleShieldBuff.type = Stat.Type.BubbleShieldOn;
			talentBubbleShieldBuff.amount = 1;

			activatedCount = new Stat ();
			activatedCount.type = Stat.Type.ActivatedSkillCount;
			activatedCount.amount = 1;

			// talentSpeedMultiplier is an int passed by value, so later changes to the field do
			// not reach this stat.
			talentSpeedBuff = new Stat (Stat.Type.SpawnedPlayerCreatureSpeedIncrease, talentSpeedMultiplier);
			return true;
		}
		return false;
	}

	protected override void ActivateInternal ()
	{
		base.ActivateInternal ();

		currentInstanceTalent = selectedTalent;

		MonoSingleton<GlobalStatSystem>.Instance.AddStat (extraPlayerCreatureBuff);
		// Recomputed on every activation so the buff follows the skill's current level.
		increasedDamageBuff.amount = GetDamageIncrease ();
		MonoSingleton<GlobalStatSystem>.Instance.AddStat (increasedDamageBuff);
		// Only one talent branch applies. IncreasedDuration adds nothing here; it acts through
		// CalculateActualDuration instead.
		if (currentInstanceTalent == Talent.Shield)
		{
			MonoSingleton<GlobalStatSystem>.Instance.AddStat (talentBubbleShieldBuff);
		}
		else if (currentInstanceTalent == Talent.ThirdTapExtraCrab)
		{
			MonoSingleton<CreatureSpawnManager>.Instance.OnPlayerCreatureSpawn += PlayerCreatureSpawnHandler;
			// Each activation counts toward its third spawn from zero.
			spawnCount = 0;
		}
		else if (currentInstanceTalent == Talent.SpeedBoost)
		{
			MonoSingleton<GlobalStatSystem>.Instance.AddStat (talentSpeedBuff);
		}
		// A one-amount ActivatedSkillCount stat is held for the whole activation and removed in
		// Deactivate.
		MonoSingleton<GlobalStatSystem>.Instance.AddStat (activatedCount);

		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.GENETIC_SPLIT_ACTIVATE, false);
	}

	public override void Deactivate ()
	{
		base.Deactivate ();

		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat (extraPlayerCreatureBuff);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat (increasedDamageBuff);
		// Branches on the activation's snapshot rather than selectedTalent, so exactly the talent
		// stat or subscription that was added is removed.
		if (currentInstanceTalent == Talent.Shield)
		{
			MonoSingleton<GlobalStatSystem>.Instance.RemoveStat (talentBubbleShieldBuff);
		}
		else if (currentInstanceTalent == Talent.ThirdTapExtraCrab)
		{
			MonoSingleton<CreatureSpawnManager>.Instance.OnPlayerCreatureSpawn -= PlayerCreatureSpawnHandler;
		}
		else if (currentInstanceTalent == Talent.SpeedBoost)
		{
			MonoSingleton<GlobalStatSystem>.Instance.RemoveStat (talentSpeedBuff);
		}
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat (activatedCount);
	}

	public override float CalculateActualDuration ()
	{
		float baseDuration = base.CalculateActualDuration ();
		// Reads selectedTalent, not the snapshot. Example: base 10 s, talent multiplier 0.5,
		// duration stat 20 gives 10 × 1.5 × 1.2 = 18 s.
		if (selectedTalent == Talent.IncreasedDuration)
		{
			return baseDuration * (1f + talentIncreasedDurationMultiplier) * (1f + MonoSingleton<GlobalStatSystem>.Instance.SkillExtraPlayerDurationIncrease / 100f);
		}
		return baseDuration * (1f + MonoSingleton<GlobalStatSystem>.Instance.SkillExtraPlayerDurationIncrease / 100f);
	}

	public override float CalculateActualCooldown ()
	{
		// The stat is a percentage. Example: base 60 s with a 25 reduction gives 60 × 0.75 = 45 s.
		return base.CalculateActualCooldown () * (1f - MonoSingleton<GlobalStatSystem>.Instance.SkillExtraPlayerCooldownReduce / 100f);
	}

	public int GetDamageIncrease ()
	{
		// Level 1 gets only the base, and Max keeps levels at or below 1 from subtracting.
		// Example: base 50, per level 10, level 4 gives 50 + 3 × 10 = 80.
		return damageIncreaseBase + Mathf.Max (0, (level - 1)) * damageIncreasePerLevel;
	}

	public override string GetDescriptionDynamicValueString ()
	{
		// Adds 100 so the text shows total damage as a percentage, e.g. an increase of 80 displays
		// "180".
		return (GetDamageIncrease () + 100).ToString ();
	}

	public override string GetNextLevelDifferenceValueString ()
	{
		return damageIncreasePerLevel.ToString ();
	}

	protected override void SetTalent (int talent)
	{
		selectedTalent = (Talent)talent;
		base.SetTalent (talent);
	}

	protected override int GetTalent ()
	{
		return (int)selectedTalent;
	}

	public override string GetTalentAnalyticsName()
	{
		switch (selectedTalent)
		{
			case Talent.ThirdTapExtraCrab:
				return "GeneticSplit:ImprovedFission";
			case Talent.IncreasedDuration:
				return "GeneticSplit:ProlongingGene";
			case Talent.Shield:
				return "GeneticSplit:BubbleShield";
			case Talent.SpeedBoost:
				return "GeneticSplit:KineticAcceleration";
		}
		return base.GetTalentAnalyticsName();
	}

	#region Event handler
	private void PlayerCreatureSpawnHandler (Creature creature)
	{
		if (currentInstanceTalent == Talent.ThirdTapExtraCrab)
		{
			spawnCount += 1;
			// Example: the first and second spawns only count, and the third spawns one extra
			// creature 20 units left of it in the same origin slot, then the count restarts.
			if (spawnCount >= 3)
			{
				MonoSingleton<CreatureSpawnManager>.Instance.SpawnPlayerCreature (creature.Transform.position + Vector3.left * 20f, creature.OriginCreatureSlot, false);
				spawnCount = 0;
			}
		}
	}
	#endregion

	public override void PrestigeReset ()
	{
		// Removing a handler that was never added is a no-op for C# events, so this is harmless
		// when the subscription did not happen.
		if (currentInstanceTalent == Talent.ThirdTapExtraCrab)
		{
			MonoSingleton<CreatureSpawnManager>.Instance.OnPlayerCreatureSpawn -= PlayerCreatureSpawnHandler;
		}
		base.PrestigeReset ();
	}
}
