using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Shows a reward sprite, swaps its image, then bursts each reward kind in its own half-second
/// slot, and triggers the tutorial afterwards.
/// </summary>
public class ClaimMissionGemEffect : VisualEffect
{
	[Header("Effect")]
	public tk2dBaseSprite sprite;

	public Transform glowTransform;

	public float delay;

	public tk2dSpriteData spriteData1;

	public tk2dSpriteData spriteData2;

	[Header("Gem")]
	public Transform gemDestination;

	public int gemAmount;

	public int gemCount;

	[Header("Crystal")]
	public Transform crystalDestination;

	public List<CrystalData> crystalDataList;

	[Header("Skill Point")]
	public Transform skillPointDestination;

	public int skillPointAmount;

	[Header("Trophy")]
	public Transform trophyDestination;

	public int trophyAmount;

	[Header("Chest")]
	public Transform chestDestination;

	public int chestAmount;

	[Header("Gravity")]
	public float gravity;

	public float gravityVariance = 5f;

	public float positionLimitY = -2000f;

	[Header("Explosion")]
	public float explosionForce = 1300f;

	public float explosionForceVariance = 400f;

	public float startAngle = -60f;

	public float endAngle = 60f;

	private Transform thisTransform;

	private void Awake()
	{
		thisTransform = base.transform;
	}

	public override void PlayEffect(System.Action onCompleteHandler = null, System.Action onTriggerHandler = null)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		sprite.SetSprite(spriteData1);
		sprite.transform.localScale = Vector3.zero;
		glowTransform.localScale = Vector3.zero;
		// The glow starts 0.1 s into the 0.2 s sprite pop-in; the image swap waits for the
		// configurable delay.
		DOTween.Sequence().Append(sprite.transform.DOScale(1f, 0.2f)).Insert(0.1f, glowTransform.DOScale(1f, 0.2f))
			.AppendInterval(delay)
			.AppendCallback(delegate
			{
				sprite.SetSprite(spriteData2);
			})
			.AppendInterval(0.2f)
			.Append(DoExplosionTween())
			.AppendInterval(0.2f)
			.Append(sprite.transform.DOScale(0f, 0.2f))
			.Append(glowTransform.DOScale(0f, 0.2f))
			.OnComplete(delegate
			{
				base.gameObject.SetActive(false);
				// The glow rotation runs outside the sequence, so it has to be killed here
				// separately.
				glowTransform.DOKill();
				InvokeCompleteEvent();
			});
		// A fixed 4 s spin, independent of delay and of how many reward slots the sequence holds.
		glowTransform.DORotate(new Vector3(0f, 0f, -180f), 4f, RotateMode.WorldAxisAdd);
		base.gameObject.SetActive(true);
	}

	private Sequence DoExplosionTween()
	{
		Sequence sequence = DOTween.Sequence();
		if (gemCount > gemAmount)
		{
			gemCount = gemAmount;
		}
		// Only kinds with something to give take a slot. With gems and chests only, gems fire at
		// 0.5 s, chests at 1.0 s and the tutorial at 2.5 s.
		float insertTime = 0.5f;
		if (gemAmount > 0)
		{
			sequence.InsertCallback(insertTime, delegate
			{
				// The split is computed when the callback fires, using the values clamped at build
				// time: 7 gems over 2 particles gives 4 and 3.
				int amountPerParticle = gemAmount / gemCount;
				int remainder = gemAmount % gemCount;
				ObjectPool pool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GemParticle");
				for (int i = 0; i < gemCount; i++)
				{
					GameObject particleObject = pool.RequestObject();
					ExplosionParticle explosionParticle = particleObject.GetComponent<ExplosionParticle>();
					GemParticle gemParticle = particleObject.GetComponent<GemParticle>();
					gemParticle.amount = amountPerParticle;
					if (i < remainder)
					{
						gemParticle.amount++;
					}
					explosionParticle.OnTargetReached += GemParticleTargetReached;
					explosionParticle.transform.position = thisTransform.position;
					// A destination takes precedence over gravity; with neither, the particle gets
					// only the explosion push. Gravity 20 with variance 5 picks 15 to 25.
					if (gemDestination != null)
					{
						explosionParticle.SetTarget(gemDestination);
					}
					else if (gravity != 0f)
					{
						explosionParticle.SetGravity(gravity + Random.Range(0f - gravityVariance, gravityVariance));
						explosionParticle.SetPositionLimitY(positionLimitY);
					}
					Quaternion rotation = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward);
					Vector3 direction = rotation * Vector3.up;
					explosionParticle.SetExplosion(direction, explosionForce + Random.Range(0f - explosionForceVariance, explosionForceVariance));
					particleObject.SetActive(true);
				}
			});
			insertTime += 0.5f;
		}
		if (crystalDataList != null && crystalDataList.Count > 0)
		{
			sequence.InsertCallback(insertTime, delegate
			{
				ObjectPool crystalPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CrystalParticle");
				for (int j = 0; j < crystalDataList.Count; j++)
				{
					GameObject crystalParticleObject = crystalPool.RequestObject();
					ExplosionParticle crystalExplosionParticle = crystalParticleObject.GetComponent<ExplosionParticle>();
					CrystalParticle crystalParticle = crystalParticleObject.GetComponent<CrystalParticle>();
					crystalParticle.SetCrystal(crystalDataList[j]);
					crystalExplosionParticle.transform.position = thisTransform.position;
					if (crystalDestination != null)
					{
						crystalExplosionParticle.SetTarget(crystalDestination);
					}
					else if (gravity != 0f)
					{
						crystalExplosionParticle.SetGravity(gravity + Random.Range(0f - gravityVariance, gravityVariance));
						crystalExplosionParticle.SetPositionLimitY(positionLimitY);
					}
					Quaternion crystalRotation = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward);
					Vector3 crystalDirection = crystalRotation * Vector3.up;
					// Crystals launch at half force and half variance: with the defaults, 650 ±
					// 200 instead of 1300 ± 400.
					crystalExplosionParticle.SetExplosion(crystalDirection, explosionForce / 2f + Random.Range((0f - explosionForceVariance) / 2f, explosionForceVariance / 2f));
					crystalParticleObject.SetActive(true);
				}
			});
			insertTime += 0.5f;
		}
		if (skillPointAmount > 0)
		{
			sequence.InsertCallback(insertTime, delegate
			{
				ObjectPool skillPointPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("SkillPointParticle");
				// One particle per skill point, and these do not report back to any counter here.
				for (int k = 0; k < skillPointAmount; k++)
				{
					GameObject skillPointParticleObject = skillPointPool.RequestObject();
					ExplosionParticle skillPointExplosionParticle = skillPointParticleObject.GetComponent<ExplosionParticle>();
					skillPointExplosionParticle.transform.position = thisTransform.position;
					if (skillPointDestination != null)
					{
						skillPointExplosionParticle.SetTarget(skillPointDestination);
					}
					else if (gravity != 0f)
					{
						skillPointExplosionParticle.SetGravity(gravity + Random.Range(0f - gravityVariance, gravityVariance));
						skillPointExplosionParticle.SetPositionLimitY(positionLimitY);
					}
					Quaternion skillPointRotation = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward);
					Vector3 skillPointDirection = skillPointRotation * Vector3.up;
					skillPointExplosionParticle.SetExplosion(skillPointDirection, explosionForce + Random.Range(0f - explosionForceVariance, explosionForceVariance));
					skillPointParticleObject.SetActive(true);
				}
			});
			insertTime += 0.5f;
		}
		if (chestAmount > 0)
		{
			sequence.InsertCallback(insertTime, delegate
			{
				ObjectPool chestPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("ChestParticle");
				for (int l = 0; l < chestAmount; l++)
				{
					GameObject chestParticleObject = chestPool.RequestObject();
					ExplosionParticle chestExplosionParticle = chestParticleObject.GetComponent<ExplosionParticle>();
					chestExplosionParticle.transform.position = thisTransform.position;
					if (chestDestination != null)
					{
						chestExplosionParticle.SetTarget(chestDestination);
					}
					else if (gravity != 0f)
					{
						chestExplosionParticle.SetGravity(gravity + Random.Range(0f - gravityVariance, gravityVariance));
						chestExplosionParticle.SetPositionLimitY(positionLimitY);
					}
					Quaternion chestRotation = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward);
					Vector3 chestDirection = chestRotation * Vector3.up;
					chestExplosionParticle.SetExplosion(chestDirection, explosionForce + Random.Range(0f - explosionForceVariance, explosionForceVariance));
					chestParticleObject.SetActive(true);
				}
			});
			insertTime += 0.5f;
		}
		if (trophyAmount > 0)
		{
			sequence.InsertCallback(insertTime, delegate
			{
				ObjectPool trophyPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("TrophyParticle");
				int trophyParticleCount = 0;
				// The particle count grows more slowly as amounts rise: 20 gives 10, 21 gives 11,
				// 400 gives 30, 401 gives 38, and 1000 gives 50. A single trophy gives none.
				if (trophyAmount <= 20)
				{
					trophyParticleCount = trophyAmount / 2;
				}
				else if (trophyAmount <= 400)
				{
					trophyParticleCount = 10 + trophyAmount / 20;
				}
				else
				{
					trophyParticleCount = 30 + trophyAmount / 50;
				}
				for (int i = 0; i < trophyParticleCount; i++)
				{
					GameObject trophyParticleObject = trophyPool.RequestObject();
					ExplosionParticle trophyExplosionParticle = trophyParticleObject.GetComponent<ExplosionParticle>();
					trophyExplosionParticle.transform.position = thisTransform.position;
					if (trophyDestination != null)
					{
						trophyExplosionParticle.SetTarget(trophyDestination);
					}
					else if (gravity != 0f)
					{
						trophyExplosionParticle.SetGravity(gravity + Random.Range(0f - gravityVariance, gravityVariance));
						trophyExplosionParticle.SetPositionLimitY(positionLimitY);
					}
					Quaternion trophyRotation = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward);
					Vector3 trophyDirection = trophyRotation * Vector3.up;
					trophyExplosionParticle.SetExplosion(trophyDirection, explosionForce + Random.Range(0f - explosionForceVariance, explosionForceVariance));
					trophyParticleObject.SetActive(true);
				}
			});
			insertTime += 0.5f;
		}
		// The tutorial runs one second after the last reward slot.
		sequence.InsertCallback(insertTime + 1f, delegate
		{
			MonoSingleton<GameManager>.Instance.TriggerTutorial();
		});
		return sequence;
	}

	private void GemParticleTargetReached(ExplosionParticle particle)
	{
		// Same reason as for the achievement burst: a pooled particle must drop this handler
		// before it is reused.
		particle.OnTargetReached -= GemParticleTargetReached;
		PlayerSystem.Instance.AddDisplayedGems(particle.GetComponent<GemParticle>().amount);
		particle.gameObject.SetActive(false);
	}
}
