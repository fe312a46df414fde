using System.Collections;
using UnityEngine;

/// <summary>
/// Splits gemAmount across up to gemCount pooled particles that fly to gemIcon and add their share
/// to the displayed gems on arrival.
/// </summary>
public class ClaimAchievementGemEffect : VisualEffect
{
	public Transform gemIcon;

	public int gemAmount;

	public int gemCount;

	public float explosionForce = 1000f;

	public float explosionForceVariance = 200f;

	public float startAngle;

	public float endAngle = 360f;

	private Transform thisTransform;

	private ObjectPool particlePool;

	private void Awake()
	{
		thisTransform = base.transform;
		particlePool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GemParticle");
	}

	/// <summary>
	/// PlayEffect only activates the object; enabling fires the burst, and the object switches
	/// itself off again on the next frame.
	/// </summary>
	private void OnEnable()
	{
		DoExplosionEffect();
		StartCoroutine(DeactivateNextFrame());
	}

	private IEnumerator DeactivateNextFrame()
	{
		yield return null;
		base.gameObject.SetActive(false);
	}

	protected virtual void DoExplosionEffect()
	{
		// At most one particle per gem, so every particle carries at least one.
		if (gemCount > gemAmount)
		{
			gemCount = gemAmount;
		}
		// 10 gems over 3 particles gives 3 each with remainder 1, so the amounts are 4, 3, 3 and
		// the sum always equals gemAmount.
		int amountPerParticle = gemAmount / gemCount;
		int remainder = gemAmount % gemCount;
		for (int i = 0; i < gemCount; i++)
		{
			GameObject particleObject = particlePool.RequestObject();
			ExplosionParticle explosionParticle = particleObject.GetComponent<ExplosionParticle>();
			GemParticle gemParticle = particleObject.GetComponent<GemParticle>();
			gemParticle.amount = amountPerParticle;
			if (i < remainder)
			{
				gemParticle.amount++;
			}
			explosionParticle.OnTargetReached += ParticleTargetReached;
			explosionParticle.transform.position = thisTransform.position;
			explosionParticle.SetTarget(gemIcon);
			Quaternion rotation = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward);
			Vector3 direction = rotation * Vector3.up;
			explosionParticle.SetExplosion(direction, explosionForce + Random.Range(0f - explosionForceVariance, explosionForceVariance));
			particleObject.SetActive(true);
		}
	}

	private void ParticleTargetReached(ExplosionParticle particle)
	{
		// Pooled particles get reused, so the handler must be removed or it would fire again on
		// the next use.
		particle.OnTargetReached -= ParticleTargetReached;
		PlayerSystem.Instance.AddDisplayedGems(particle.GetComponent<GemParticle>().amount);
		particle.gameObject.SetActive(false);
	}

	public override void PlayEffect(System.Action onCompleteHandler = null, System.Action onTriggerHandler = null)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		base.gameObject.SetActive(true);
	}
}
