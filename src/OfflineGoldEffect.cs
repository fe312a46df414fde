using UnityEngine;
using DG.Tweening;

public class OfflineGoldEffect : VisualEffect {
	public int coinCount;
	public float spawnDuration;  // Total time for spawning. It is evenly distributed.
	public float tweenDuration;

	public BigNumber totalAmount = default(BigNumber);
	public tk2dSpriteData[] randomCoinSprite;  // Set in Editor.

	public float explosionForce = 1500f;
	public float explosionForceVariance = 500f;

	private ObjectPool coinEffectPool;
	private Transform thisTransform;

	public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler) {
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		
		StartEffect();
	}

	void StartEffect() {
		
		// Each coin carries an equal share, e.g. 1000 over 8 coins is 125 each. coinCount must be
		// above zero.
		BigNumber coinAmount = totalAmount / coinCount;
		Sequence sequence = DOTween.Sequence();
		for (int i = 0; i < coinCount; i++) {
			// Spawn times are spread evenly from zero. With spawnDuration 2 and 4 coins, spawns
			// happen at 0, 0.5, 1 and 1.5, never at 2 itself.
			sequence.InsertCallback(spawnDuration * i / coinCount, () => SpawnCoinEffect2(coinAmount));
		}
	}

	Tween SpawnCoinEffect(double coinAmount, float tweenDuration) {
		GameObject coinEffectObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CoinEffect").RequestObject();
        coinEffectObject.GetComponent<tk2dBaseSprite>().SetSprite(randomCoinSprite.Choice());
		coinEffectObject.SetActive(true);
		Transform trans = coinEffectObject.transform;
		trans.localEulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));

		Quaternion angle = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward);
		Vector3[] waypoints = new Vector3[3];
		waypoints[0] = transform.position;
		waypoints[1] = waypoints[0] + angle * new Vector3(0f, 300f, 0f);
		waypoints[2] = MonoSingleton<CoinManager>.Instance.goldCoinIcon.position;
		trans.position = waypoints[0];

		return trans.DOPath(waypoints, Random.Range(tweenDuration * 1f, tweenDuration * 1f), PathType.CatmullRom, PathMode.Full3D)
					.SetEase(Ease.InOutSine)
					.OnComplete(() => {
						MonoSingleton<CoinManager>.Instance.PoolGold((BigNumber) coinAmount);
						coinEffectObject.SetActive(false);
					});
	}

	void SpawnCoinEffect2(BigNumber coinAmount) {
		GameObject coinEffectObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CoinEffect").RequestObject();
		coinEffectObject.GetComponent<tk2dBaseSprite>().SetSprite(randomCoinSprite.Choice());
		Transform trans = coinEffectObject.transform;
		trans.localEulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));
		// The start position is taken from the effect's current world position at each spawn.
		trans.position = transform.position;
		coinEffectObject.GetComponent<CoinParticle>().amount = coinAmount;
		var explosionParticle = coinEffectObject.GetComponent<ExplosionParticle>();
		// Subscribed on every spawn and removed on arrival, so a pooled coin reused later does not
		// credit gold twice.
		explosionParticle.OnTargetReached += ParticleTargetReached;
		explosionParticle.SetTarget(MonoSingleton<CoinManager>.Instance.goldCoinIcon);

		Quaternion angle = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward);
		Vector3 direction = angle * Vector3.up;
		// Force varies uniformly around explosionForce, e.g. 1500 ± 500 gives 1000 to 2000.
		explosionParticle.SetExplosion(direction, explosionForce + Random.Range(-explosionForceVariance, explosionForceVariance));
		// Activated only after amount, target and explosion are set.
		coinEffectObject.SetActive(true);
	}

	void ParticleTargetReached(ExplosionParticle explosionParticle) {
		explosionParticle.OnTargetReached -= ParticleTargetReached;
		// Gold is credited per coin only on arrival. A coin that never arrives adds nothing.
		MonoSingleton<CoinManager>.Instance.PoolGold(explosionParticle.GetComponent<CoinParticle>().amount);
		explosionParticle.gameObject.SetActive(false);
	}
}
