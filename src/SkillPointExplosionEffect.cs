/*
 * Replaces the base gem burst with skill point particles, using the angle and force fields it
 * inherits. particlesLeft links the burst to the arrival callbacks, and FinishEffect fires once it
 * reaches zero.
 */
using UnityEngine;

/// <summary>
/// Bursts one pooled skill point particle per point, fanned between startAngle and endAngle, that
/// fly to skillPointIcon. When the last one arrives the trigger and complete events fire.
/// </summary>
public class SkillPointExplosionEffect : ClaimAchievementGemEffect
{
	public Transform skillPointIcon;

	public int skillPointAmount;

	private int particlesLeft;

	protected virtual int ParticleCount
	{
		get
		{
			return skillPointAmount;
		}
	}

	protected override void DoExplosionEffect()
	{
		particlesLeft = ParticleCount;
		// With nothing to show, no particle would ever report back, so the events fire at once
		// instead of never.
		if (particlesLeft <= 0)
		{
			FinishEffect();
			return;
		}
		ObjectPool particlePool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("SkillPointParticle");
		for (int i = 0; i < particlesLeft; i++)
		{
			ExplosionParticle explosionParticle = particlePool.RequestObject().GetComponent<ExplosionParticle>();
			// Removed again on arrival, since pooled particles are reused by later effects.
			explosionParticle.OnTargetReached += ParticleTargetReached;
			explosionParticle.transform.position = base.transform.position;
			explosionParticle.SetTarget(skillPointIcon);
			// Rotates up about the Z axis: 0 degrees points straight up, 90 points left.
			Vector3 direction = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward) * Vector3.up;
			explosionParticle.SetExplosion(direction, explosionForce + Random.Range(0f - explosionForceVariance, explosionForceVariance));
			explosionParticle.gameObject.SetActive(true);
		}
	}

	private void ParticleTargetReached(ExplosionParticle particle)
	{
		particle.OnTargetReached -= ParticleTargetReached;
		particle.gameObject.SetActive(false);
		particlesLeft--;
		if (particlesLeft == 0)
		{
			FinishEffect();
		}
	}

	private void FinishEffect()
	{
		InvokeTriggerEvent();
		InvokeCompleteEvent();
	}
}
