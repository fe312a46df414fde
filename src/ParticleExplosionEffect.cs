using System.Collections;
using UnityEngine;

public class ParticleExplosionEffect : VisualEffect {
	public Transform particleDestination;  // Set in Editor.  Can be changed in Runtime as well.
	public int particleAmount;
	public float startAngle;

	[SerializeField]
	Transform thisTransform;

	ObjectPool particlePool;
	public ObjectPool ParticlePool {
		get { return particlePool; }
		set {
			if (particlePool != value) {
				particlePool = value;
			}
		}
	}

	public float explosionForce = 1000f;
	public float explosionForceVariance = 200f;
	public float endAngle = 360f;

	void Awake () {
		thisTransform = transform;

		// A pool assigned through ParticlePool before Awake is kept. Otherwise the shared
		// "JadeParticle" pool is used.
		if (particlePool == null) particlePool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("JadeParticle");
	}

	/// <summary>
	/// Each enable fires the whole burst at once and then disables the object on the next frame.
	/// Particles are pooled objects and fly on by themselves. This is why every PlayEffect call
	/// fires again.
	/// </summary>
	void OnEnable () {
		DoExplosionEffect();

		StartCoroutine(DeactivateNextFrame());
	}

	IEnumerator DeactivateNextFrame () {
		yield return null;
		gameObject.SetActive(false);
	}

	void DoExplosionEffect () {
		InvokeTriggerEvent();

		for (int i = 0; i < particleAmount; i++) {
			int index = i;

			GameObject obj = particlePool.RequestObject();
			ExplosionParticle particle = obj.GetComponent<ExplosionParticle>();
			particle.transform.position = thisTransform.position;

			particle.SetTarget(particleDestination);

			// Angles are in degrees around z, measured from up, between startAngle and endAngle.
			Quaternion angle = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward);
			Vector3 direction = angle * Vector3.up;
			particle.SetExplosion(direction, explosionForce + Random.Range(-explosionForceVariance, explosionForceVariance));

			obj.SetActive(true);

			// Only the first particle reports completion, so the others may still be flying. With
			// particleAmount 0, completion never fires.
			if (index == 0) particle.OnTargetReached += Particle_OnTargetReached;
		}
	}

	void Particle_OnTargetReached (ExplosionParticle particle) {
		particle.OnTargetReached -= Particle_OnTargetReached;
		InvokeCompleteEvent();
	}

	public override void PlayEffect(System.Action onCompleteHandler = null, System.Action onTriggerHandler = null) {
		base.PlayEffect(onCompleteHandler, onTriggerHandler);

		gameObject.SetActive(true);
	}
}
