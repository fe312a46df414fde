using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A creature that moves along its up vector toward a monster and resolves hits on contact.
/// Deactivation ends its turn, and the enable and disable handlers reset per-spawn state.
/// </summary>
public class Creature : MonoBehaviour
{
	public enum Family
	{
		None,
		Krill,
		Crab,
		Lobster
	}

	public enum HitResult
	{
		Hit,
		Dodged,
		Blocked,
		Invincible
	}

	public enum State
	{
		Alive,
		Disabled,
		Dead,
		Bomb,
		Cinematic,
		Frozen
	}

	public tk2dBaseSprite sprite;

	public tk2dSpriteAnimator animator;

	public Transform thisTransform;

	public State currentState;

	[HideInInspector]
	public bool isClone;

	[HideInInspector]
	public bool hasBubbleShield;

	[HideInInspector]
	public bool isInvincible;

	[HideInInspector]
	public bool isMutated;

	public float moveSpeed;

	public float variableSpeedMultiplier = 1f;

	private static Audio[] CRAB_HIT_SOUNDS = new Audio[3]
	{
		Audio.CRAB_HIT_1,
		Audio.CRAB_HIT_2,
		Audio.CRAB_HIT_3
	};

	private const float SPEED_MULTIPLIER = 2f;

	private const float CLIP_FPS_MULTIPLIER = 0.05f;

	public EffectsManager.Effects spawnEffect = EffectsManager.Effects.Creature_Spawn_A;

	public EffectsManager.Effects unlockEffect = EffectsManager.Effects.QueenUnlock_A;

	public Vector3 frozenScale = Vector3.one;

	private Transform previousParent;

	private Collider2D crabCollider;

	private bool isMoveEnabled = true;

	private Dictionary<string, AttachedEffect> attachedEffects = new Dictionary<string, AttachedEffect>();

	public CreatureSlot OriginCreatureSlot { get; set; }

	public Transform Transform
	{
		get
		{
			return thisTransform;
		}
	}

	public Collider2D CrabCollider
	{
		get
		{
			if (crabCollider == null)
			{
				crabCollider = GetComponent<Collider2D>();
			}
			return crabCollider;
		}
	}

	protected virtual void Update()
	{
		if (isMoveEnabled)
		{
			Vector3 up = thisTransform.up;
			// Speed is FinalSpeed, or moveSpeed when there is no slot, ×2 ×
			// variableSpeedMultiplier. For example, FinalSpeed 4 gives 8 units/s and a clip at
			// 8/2×0.05 = 0.2 fps.
			float speed = ((OriginCreatureSlot == null) ? (moveSpeed * SPEED_MULTIPLIER * variableSpeedMultiplier) : (OriginCreatureSlot.FinalSpeed * SPEED_MULTIPLIER * variableSpeedMultiplier));
			if (animator != null)
			{
				animator.ClipFps = speed / SPEED_MULTIPLIER * CLIP_FPS_MULTIPLIER;
			}
			up *= speed;
			thisTransform.position += up * Time.deltaTime;
		}
	}

	public void LookAt(Vector3 targetPosition)
	{
		// Atan2(dx, dy) gives degrees clockwise from +Y. It is negated for a counterclockwise Z
		// rotation so that up faces the target. A target straight right gives 90°, a rotation of
		// -90°, and up becomes +X.
		float angle = Mathf.Atan2(targetPosition.x - thisTransform.position.x, targetPosition.y - thisTransform.position.y) * 57.29578f;
		thisTransform.rotation = Quaternion.AngleAxis(0f - angle, Vector3.forward);
	}

	public void Die()
	{
		// Effects are removed before deactivation. OnDisable still sees the old state, so a frozen
		// creature gets its collider and animation back before it is marked Dead.
		RemoveAllEffects();
		base.gameObject.SetActive(value: false);
		currentState = State.Dead;
	}

	public void EnableMovement()
	{
		isMoveEnabled = true;
	}

	public void DisableMovement()
	{
		isMoveEnabled = false;
	}

	public bool IsMovementEnabled
	{
		get
		{
			return isMoveEnabled;
		}
	}

	protected virtual void OnEnable()
	{
		if (MonoSingleton<CreatureSpawnManager>.isInstanceReady)
		{
			MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures.Add(this);
		}
		EnableMovement();
		if (currentState != State.Cinematic)
		{
			currentState = State.Alive;
		}
		if (sprite != null)
		{
			if (isClone)
			{
				sprite.color = new Color(0f, 0f, 0f, 0.5f);
			}
			else
			{
				sprite.color = Color.white;
			}
		}
	}

	protected virtual void OnDisable()
	{
		if (MonoSingleton<CreatureSpawnManager>.isInstanceReady)
		{
			MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures.Remove(this);
		}
		DisableMovement();
		isClone = false;
		hasBubbleShield = false;
		isInvincible = false;
		isMutated = false;
		// Undoes Freeze, which turned off the collider and animation.
		if (currentState == State.Frozen)
		{
			CrabCollider.enabled = true;
			EnableAnimation();
		}
	}

	public virtual void RetargetMonster(Monster monster, bool forceRetarget = false)
	{
		if (monster == null)
		{
			return;
		}
		Vector3 bodyPosition = monster.GetBodyPosition();
		// Projects the current heading to the monster's body height. The creature turns only when
		// that point falls outside the body radius, aiming at the near half. For example, body x
		// 0, radius 2 and projected x 5 give a new x in [0, 2].
		Vector3 vector = MathUtils.CalculateLinearPositionAtY(thisTransform.position, thisTransform.up, bodyPosition.y);
		if (forceRetarget)
		{
			vector.x = Random.Range(bodyPosition.x - monster.GetBodyRadius(), bodyPosition.x + monster.GetBodyRadius());
			LookAt(vector);
		}
		else if (vector.x > bodyPosition.x + monster.GetBodyRadius())
		{
			vector.x = Random.Range(bodyPosition.x, bodyPosition.x + monster.GetBodyRadius());
			LookAt(vector);
		}
		else if (vector.x < bodyPosition.x - monster.GetBodyRadius())
		{
			vector.x = Random.Range(bodyPosition.x - monster.GetBodyRadius(), bodyPosition.x);
			LookAt(vector);
		}
	}

	/// <summary>
	/// Order of scaling: critical (×multiplier + extra), bomb as SelfDestruct percent, bubble
	/// shield, mutation ×2, then boss multiplier if above 1. For example, 100 damage with crit ×3
	/// +10 gives 310, and a bomb with SelfDestruct 50 turns that into 155.
	/// </summary>
	public void DealDamage(Monster monster)
	{
		BigNumber damage = OriginCreatureSlot.FinalDamage;
		bool isCritical = RandomEx.Chance(OriginCreatureSlot.FinalCriticalChance);
		if (isCritical)
		{
			damage = damage * OriginCreatureSlot.FinalCriticalDamageMultiplier + OriginCreatureSlot.FinalCriticalExtraDamage;
			CriticalShakeCamera();
			MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals, 1.0);
		}
		if (currentState == State.Bomb)
		{
			damage *= OriginCreatureSlot.SelfDestruct / 100f;
		}
		if (hasBubbleShield)
		{
			damage *= GetBubbleShieldMultiplier();
		}
		if (isMutated)
		{
			damage *= 2f;
		}
		if (monster.type == Monster.Type.Boss || monster.type == Monster.Type.DailyBoss || monster.type == Monster.Type.GoldenBoss || monster.type == Monster.Type.MiniBoss || monster.type == Monster.Type.CoopBoss)
		{
			if (OriginCreatureSlot.FinalDamageVsBossMultiplier > 1f)
			{
				damage *= OriginCreatureSlot.FinalDamageVsBossMultiplier;
			}
		}
		BigNumber damageTaken = monster.ReceiveDamage(damage);
		// A number is shown only when the monster reports positive damage taken.
		if (damageTaken > BigNumber.ZERO)
		{
			MonoSingleton<UIManager>.Instance.DisplayDamageNumber(damageTaken, thisTransform.position, isCritical);
		}
		switch (currentState)
		{
		case State.Alive:
			if (isCritical)
			{
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CRAB_CRITICAL_HIT);
			}
			else
			{
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(RandomEx.Choice(CRAB_HIT_SOUNDS));
			}
			break;
		case State.Bomb:
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SHADOW_SWARM_EXPLODE);
			break;
		}
		// Gold on a critical goes only to non-clone crabs in Normal state, and is at least 1.
		if (MonoSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.Normal && !isClone && isCritical && OriginCreatureSlot.CreatureFamily == Family.Crab && MonoSingleton<GlobalStatSystem>.Instance.EmeraldSpecialSkillGoldOnCritical > 0)
		{
			BigNumber criticalGold = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * (MonoSingleton<GlobalStatSystem>.Instance.EmeraldSpecialSkillGoldOnCritical / 100f);
			criticalGold = BigNumber.Max(criticalGold, BigNumber.ONE);
			PlayerSystem.Instance.AddGold(criticalGold);
			MonoSingleton<CoinManager>.Instance.CreateCoinDrop(criticalGold, thisTransform.position, MonoSingleton<CoinManager>.Instance.coinDropArea.GetRandomPosition());
		}
		Die();
		MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Hit, thisTransform.position, Quaternion.LookRotation(thisTransform.position - monster.GetBodyPosition()));
	}

	public void RecoverHealth(Monster monster)
	{
		monster.GainHealth(this);
		Die();
		MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Death, thisTransform.position, Quaternion.LookRotation(thisTransform.position - monster.GetBodyPosition()));
	}

	public void CollideWithMonster(Monster monster)
	{
		// Alive and Bomb deal damage, Disabled heals the monster instead, Cinematic just vanishes,
		// and other states do nothing.
		switch (currentState)
		{
		case State.Alive:
		{
			if (MonoSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.Normal && isClone && MonoSingleton<GlobalStatSystem>.Instance.SkillAutoSpawnEnhance > 0)
			{
				BigNumber bigNumber = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * (MonoSingleton<GlobalStatSystem>.Instance.SkillAutoSpawnEnhance / 100f);
				bigNumber = BigNumber.Max(bigNumber, BigNumber.ONE);
				PlayerSystem.Instance.AddGold(bigNumber);
				if (MonoSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.Normal)
				{
					MonoSingleton<CoinManager>.Instance.CreateCoinDrop(bigNumber, thisTransform.position, MonoSingleton<CoinManager>.Instance.coinDropArea.GetRandomPosition());
				}
				else
				{
					PlayerSystem.Instance.AddDisplayedGold(bigNumber);
				}
			}
			DealDamage(monster);
			break;
		}
		case State.Bomb:
			DealDamage(monster);
			break;
		case State.Disabled:
			RecoverHealth(monster);
			break;
		case State.Cinematic:
			base.gameObject.SetActive(value: false);
			break;
		}
	}

	public HitResult CheckHitResult()
	{
		// Invincibility takes precedence over the bubble shield, which takes precedence over the
		// dodge roll. The first two are single-use and consumed here.
		if (isInvincible)
		{
			isInvincible = false;
			return HitResult.Invincible;
		}
		if (hasBubbleShield)
		{
			hasBubbleShield = false;
			RemoveEffect("GeneticSplit_BubbleShield");
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUBBLE_SHIELD_POP);
			return HitResult.Blocked;
		}
		int finalDodgeChance = OriginCreatureSlot.FinalDodgeChance;
		if (RandomEx.Chance(finalDodgeChance))
		{
			return HitResult.Dodged;
		}
		return HitResult.Hit;
	}

	/// <summary>
	/// Returns true when the hit lands, and always in Cinematic. Thorn damage hits the active
	/// monster before the hit is resolved, even on a dodge. For example, 200 damage with Thorn 5
	/// deals 10, and amounts below 1 are skipped.
	/// </summary>
	public virtual bool AttackedByMonster()
	{
		bool result = true;
		if (currentState == State.Cinematic)
		{
			return true;
		}
		if (currentState != State.Alive)
		{
			return false;
		}
		if (OriginCreatureSlot.Thorn > 0)
		{
			BigNumber thornDamage = OriginCreatureSlot.FinalDamage;
			thornDamage *= OriginCreatureSlot.Thorn / 100f;
			if (thornDamage >= BigNumber.ONE)
			{
				BigNumber damageTaken = MonsterSystem.Instance.ActiveMonster.ReceiveDamage(thornDamage);
				if (damageTaken > BigNumber.ZERO)
				{
					MonoSingleton<UIManager>.Instance.DisplayDamageNumber(damageTaken, thisTransform.position);
				}
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SHADOW_SWARM_COUNTER);
			}
		}
		HitResult hitResult = CheckHitResult();
		if (hitResult == HitResult.Dodged || hitResult == HitResult.Invincible)
		{
			result = false;
			MonoSingleton<UIManager>.Instance.DisplayDodgeText(thisTransform.position);
			if (!isClone && OriginCreatureSlot.CreatureFamily == Family.Lobster && MonoSingleton<GlobalStatSystem>.Instance.GarnetSpecialSkillDamageOnDodge > 0)
			{
				MonoSingleton<CreatureSpawnManager>.Instance.LaunchGarnetSpecialBullet(thisTransform.position, thisTransform.up, OriginCreatureSlot);
			}
		}
		else if (hitResult == HitResult.Blocked)
		{
			result = false;
			MonoSingleton<UIManager>.Instance.DisplayBlockText(thisTransform.position);
		}
		else
		{
			// A landed hit stops the creature. It becomes a bomb if SelfDestruct is set, otherwise
			// it becomes Disabled and will heal the monster on contact.
			DisableMovement();
			if (OriginCreatureSlot.SelfDestruct > 0)
			{
				currentState = State.Bomb;
			}
			else
			{
				currentState = State.Disabled;
			}
		}
		return result;
	}

	public void ChangeParent(Transform newParent)
	{
		// Only the first parent is remembered, so repeated calls still return to it.
		if (previousParent == null)
		{
			previousParent = thisTransform.parent;
		}
		thisTransform.SetParent(newParent, worldPositionStays: true);
	}

	public void ResetParent()
	{
		if (previousParent != null && thisTransform != null)
		{
			thisTransform.SetParent(previousParent, worldPositionStays: true);
		}
	}

	public void AttachEffect(string key, AttachedEffect effect, bool followRotation = false)
	{
		// Dictionary.Add throws on a duplicate key, so each key can be attached only once until it
		// is removed.
		attachedEffects.Add(key, effect);
		effect.AttachTo(thisTransform, followRotation);
	}

	public void RemoveAllEffects()
	{
		foreach (KeyValuePair<string, AttachedEffect> attachedEffect in attachedEffects)
		{
			attachedEffect.Value.Remove();
		}
		attachedEffects.Clear();
	}

	public void RemoveEffect(string key)
	{
		if (attachedEffects.ContainsKey(key))
		{
			attachedEffects[key].Remove();
			attachedEffects.Remove(key);
		}
	}

	public void MutateCreature()
	{
		// Clones and already-mutated creatures are skipped. Only Crab and AutoCreature types
		// mutate, each with its own smoke pool.
		if (isClone || isMutated)
		{
			return;
		}
		if (OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature || OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
		{
			isMutated = true;
			if (OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature)
			{
				GameObject smokeObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("Smokescreen_Mutated").RequestObject();
				AttachEffect("Smokescreen_Mutated", smokeObject.GetComponent<AttachedEffect>(), followRotation: true);
				smokeObject.SetActive(value: true);
			}
			else
			{
				GameObject smokeObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("Smokescreen_Mutated_Queen").RequestObject();
				AttachEffect("Smokescreen_Mutated_Queen", smokeObject.GetComponent<AttachedEffect>(), followRotation: true);
				smokeObject.SetActive(value: true);
			}
		}
	}

	public void PauseCreature()
	{
		DisableMovement();
	}

	public void ResumeCreature()
	{
		EnableMovement();
	}

	protected virtual void CriticalShakeCamera()
	{
		MonoSingleton<GameManager>.Instance.ShakeCamera(0.2f, 15f, 20, 40f, 0);
	}

	protected virtual float GetBubbleShieldMultiplier()
	{
		return 1.25f;
	}

	public void Freeze()
	{
		// State is set first because OnDisable relies on Frozen to restore the collider and
		// animation.
		currentState = State.Frozen;
		DisableMovement();
		RemoveAllEffects();
		DisableAnimation();
		CrabCollider.enabled = false;
	}

	public virtual void EnableAnimation()
	{
		animator.Play();
	}

	public virtual void DisableAnimation()
	{
		animator.Stop();
	}
}
