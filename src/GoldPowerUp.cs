/*
 * Runs the gold ability. While it is active, each tap that clears tapCooldown adds a per-tap
 * amount to a running total and grows the gold creature. The whole total is paid to the player
 * when the ability ends. ActivateInternal fixes the per-tap amount from the current level's
 * monster gold, resets the total and sends in the creature. Deactivate pays out, may also damage
 * the active monster by the total, and removes the creature. The tap and monster-death handlers
 * are subscribed once in Init and check the active state or talent themselves.
 */
using UnityEngine;
using DG.Tweening;

public class GoldPowerUp : PowerUp
{
	public enum Talent
	{
		None,
		IncreasedGold,
		GoldWhenMonsterDie,
		DamageByGold
	}

	public float goldMultiplierBase = 0.0f;
	public float goldMultiplierIncreasePerLevel = 0.0f;
	public float tapCooldown = 0.0f;
	public Talent selectedTalent = Talent.None;
	public float talentIncreasedGoldMultiplier;
	public float talentGoldOnMonsterDieMultiplier;
	public float talentDamageByGoldMultiplier;
	public Transform goldenLeechTransform;
	public GoldCreature goldCreature;
	public float activateSpecialMinimumMultiplier = 0.0f;

	protected Talent currentInstanceTalent = Talent.None;
	/// <summary>
	/// Fixed once per activation in ActivateInternal, so level changes mid-activation do not alter
	/// it.
	/// </summary>
	protected BigNumber currentGoldPerTap = new BigNumber ();
	/// <summary>
	/// Time of the last accepted tap. It is reset to 0 at activation, so the first tap passes once
	/// Time.time exceeds tapCooldown.
	/// </summary>
	protected float previousTapTime = 0.0f;
	protected BigNumber totalGold = new BigNumber ();

	private Stat activatedCount;

	protected override bool Init ()
	{
		if (base.Init ())
		{
			MonoSingleton<InputManager>.Instance.OnTap += PlayerTapHandler;
			MonsterSystem.Instance.OnMonsterDied += MonsterDiedHandler;

			activatedCount = new Stat ();
			activatedCount.type = Stat.Type.ActivatedSkillCount;
			activatedCount.amount = 1;

			return true;
		}
		return false;
	}

	#region Event handler
	private void PlayerTapHandler (Vector3 position)
	{
		if (IsActive)
		{
			// Example: tapCooldown 0.1 with the last accepted tap at 5.0 means a tap at 5.05 adds
			// no gold, though the tap effect below still plays.
			if (previousTapTime + tapCooldown < Time.time)
			{
				totalGold = totalGold + currentGoldPerTap;
				goldCreature.IncreaseSize ();
				if (MonoSingleton<GlobalStatSystem>.Instance.SkillGoldEnhance > 0)
				{
					// The bonus is a percentage of the running total, not of the per-tap amount,
					// so it grows with every tap; it is never below 1. Example: total 1000 with
					// enhance 5 pays 50 now, and that 50 is not added to the total.
					BigNumber enhancedGold = BigNumber.Max (BigNumber.Round (totalGold * (BigNumber)(MonoSingleton<GlobalStatSystem>.Instance.SkillGoldEnhance / 100f)), BigNumber.ONE);
					Vector3 startPosition = goldCreature.GetShootGoldPosition ();
					// Coins land 200 to 350 units below the start point, tilted up to 30 degrees
					// either way.
					Vector3 targetPosition = startPosition + Quaternion.AngleAxis (UnityEngine.Random.Range (-30f, 30f), Vector3.forward) * Vector3.down * UnityEngine.Random.Range (200f, 350f);
					PlayerSystem.Instance.AddGold (enhancedGold);
					MonoSingleton<CoinManager>.Instance.CreateCoinDrop (enhancedGold, startPosition, targetPosition);
				}
				previousTapTime = Time.time;
			}
			MonoSingleton<EffectsManager>.Instance.PlayEffect (EffectsManager.Effects.GoldenLeech_Tap, goldenLeechTransform.position, null, null, goldenLeechTransform, false);
		}
	}

	private void MonsterDiedHandler (Monster monster)
	{
		if (currentInstanceTalent == Talent.GoldWhenMonsterDie)
		{
			// Runs even when the ability is inactive. The total is reset at activation, so only
			// deaths between activation and deactivation reach a payout.
			totalGold = totalGold + PlayerSystem.Instance.GetCurrentLevelMonsterGold () * (BigNumber)talentGoldOnMonsterDieMultiplier;
		}
	}
	#endregion

	protected override void ActivateInternal ()
	{
		base.ActivateInternal ();

		currentInstanceTalent = selectedTalent;

		// Must come after the talent snapshot, because GetCurrentGoldPerTap reads
		// currentInstanceTalent. currentState lets a special activation raise the multiplier
		// floor.
		currentGoldPerTap = GetCurrentGoldPerTap (currentState);
		previousTapTime = 0f;
		totalGold = BigNumber.ZERO;

		goldCreature.Activate ();

		MonoSingleton<GlobalStatSystem>.Instance.AddStat (activatedCount);
	}

	public override void Deactivate ()
	{
		base.Deactivate ();

		// A total under 1 pays no gold and deals no damage.
		if (totalGold >= BigNumber.ONE)
		{
			if (currentInstanceTalent == Talent.DamageByGold && MonsterSystem.Instance.ActiveMonster != null)
			{
				// Damage scales with the whole stored total and is applied before the gold is
				// awarded.
				BigNumber damage = totalGold * (BigNumber)talentDamageByGoldMultiplier;
				MonsterSystem.Instance.ActiveMonster.ReceiveDamage (damage);
			}
			PlayerSystem.Instance.AddGold (totalGold);
			MonoSingleton<CoinManager>.Instance.CreateCoinExplosion (totalGold, 50);
		}

		goldCreature.Deactivate ();

		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat (activatedCount);

		MonoSingleton<EffectsManager>.Instance.PlayEffect (EffectsManager.Effects.GoldenLeech_Explode, goldenLeechTransform.position);
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.GOLDEN_LEECH_EXPLODE, false);
	}

	public override float CalculateActualCooldown ()
	{
		// Percentage reduction. Example: base 60 s with a 20 reduction gives 48 s.
		return base.CalculateActualCooldown () * (1f - MonoSingleton<GlobalStatSystem>.Instance.SkillGoldCooldownReduce / 100f);
	}

	public float GetTapGoldMultiplier ()
	{
		// Example: base 0.5, per level 0.1, level 3 gives 0.5 + 2 × 0.1 = 0.7.
		return goldMultiplierBase + Mathf.Max (0, (level - 1)) * goldMultiplierIncreasePerLevel;
	}

	public BigNumber GetCurrentGoldPerTap (State state)
	{
		float multiplier = GetTapGoldMultiplier ();
		// The minimum applies only to ActiveSpecial activations.
		if (state == State.ActiveSpecial && multiplier < activateSpecialMinimumMultiplier)
		{
			multiplier = activateSpecialMinimumMultiplier;
		}
		// Example: monster gold 200 × 0.7 = 140. The IncreasedGold talent at 0.5 makes it 210, and
		// a 10 gold-amount stat makes it 231. The result is never below 1.
		BigNumber gold = PlayerSystem.Instance.GetCurrentLevelMonsterGold () * (BigNumber)multiplier;
		if (currentInstanceTalent == Talent.IncreasedGold)
		{
			gold *= (BigNumber)(1f + talentIncreasedGoldMultiplier);
		}
		gold *= (BigNumber)(1f + MonoSingleton<GlobalStatSystem>.Instance.SkillGoldAmountIncrease / 100f);
		gold = BigNumber.Max (gold, BigNumber.ONE);
		return gold;
	}

	public override string GetDescriptionDynamicValueString ()
	{
		// Shown as a percentage, e.g. a multiplier of 0.7 displays "70".
		return Mathf.RoundToInt (GetTapGoldMultiplier () * 100f).ToString ();
	}

	public override string GetNextLevelDifferenceValueString ()
	{
		return Mathf.RoundToInt (goldMultiplierIncreasePerLevel * 100f).ToString ();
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
			case Talent.IncreasedGold:
				return "GoldenLeech:EnhancedMetabolism";
			case Talent.GoldWhenMonsterDie:
				return "GoldenLeech:Absorption";
			case Talent.DamageByGold:
				return "GoldenLeech:PowerOfGold";
		}
		return base.GetTalentAnalyticsName();
	}

	public override void PrestigeReset ()
	{
		// If the ability is running, the creature is hidden and its monster subscriptions are
		// removed before the base reset.
		if (IsActive)
		{
			goldCreature.Deactivate ();
		}
		base.PrestigeReset ();
	}
}
