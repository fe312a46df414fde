using DG.Tweening;
using UnityEngine;

/// <summary>
/// Obstacle that slides in. When the SpikyVines stat is above 0, it is upgraded and attacks the
/// active monster about once per second.
/// </summary>
public class BossObstacle : MonoBehaviour
{
	public Transform obstacleTransform;

	public SpriteRenderer obstacleSpriteRenderer;

	public Sprite normalObstacleSprite;

	public Sprite upgradedObstacleSprite;

	public GameObject flowersContainer;

	public BossObstacleParts[] flowers;

	private Sprite currentObstacleSprite;

	private bool currentInstanceUpgraded;

	private bool isAttackEnabled;

	private float previousAttackTime;

	private void Update()
	{
		// previousAttackTime is set even when an attack returns early (paused or no monster), so
		// the next try is always 1 s later.
		if (isAttackEnabled && previousAttackTime + 1f <= Time.time)
		{
			AttackActiveMonster();
			previousAttackTime = Time.time;
		}
	}

	public void Show(float tweenDuration)
	{
		currentInstanceUpgraded = MonoSingleton<GlobalStatSystem>.Instance.SpikyVines > 0;
		LoadObstacle(currentInstanceUpgraded);
		if (currentInstanceUpgraded)
		{
			isAttackEnabled = true;
			// The first attack comes 1 s after Show, not immediately.
			previousAttackTime = Time.time;
			obstacleSpriteRenderer.sortingOrder = 11;
		}
		else
		{
			isAttackEnabled = false;
			obstacleSpriteRenderer.sortingOrder = 1;
		}
		// The id is the transform, so obstacleTransform.DOKill in Hide stops this move.
		obstacleTransform.DOLocalMoveY(0f, tweenDuration).SetEase(Ease.InOutSine).SetId(obstacleTransform);
	}

	public void Hide()
	{
		// Show only enables attacks for upgraded instances, so only those need turning off.
		if (currentInstanceUpgraded)
		{
			isAttackEnabled = false;
		}
		obstacleTransform.DOKill();
		obstacleTransform.localScale = Vector3.one;
		// Parked at y 800 until the next Show tweens it back to 0.
		obstacleTransform.SetLocalPositionY(800f);
	}

	public void LoadObstacle(bool isUpgraded)
	{
		if (isUpgraded)
		{
			// The sprite is only reassigned when it actually changes.
			if (currentObstacleSprite != upgradedObstacleSprite)
			{
				currentObstacleSprite = upgradedObstacleSprite;
				obstacleSpriteRenderer.sprite = upgradedObstacleSprite;
			}
		}
		else if (currentObstacleSprite != normalObstacleSprite)
		{
			currentObstacleSprite = normalObstacleSprite;
			obstacleSpriteRenderer.sprite = normalObstacleSprite;
		}
		flowersContainer.gameObject.SetActiveWithCheck(isUpgraded);
		if (isUpgraded)
		{
			obstacleTransform.DOComplete();
			// Squashes to 0.9 height over 3 s and back, one 6 s cycle, forever.
			obstacleTransform.DOScale(new Vector3(1f, 0.9f, 1f), 3f).SetLoops(-1, LoopType.Yoyo).SetId(obstacleTransform);
		}
		else
		{
			obstacleTransform.DOComplete();
		}
	}

	public void AttackActiveMonster()
	{
		Monster activeMonster = MonsterSystem.Instance.ActiveMonster;
		if (activeMonster == null)
		{
			return;
		}
		if (MonoSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.Paused)
		{
			return;
		}
		Sequence s = DOTween.Sequence();
		// Damage only lands while the monster is idle. Flowers animate either way.
		if (activeMonster.CurrentState == Monster.State.Alive)
		{
			// Damage is average player damage × SpikyVines; for example, 3 vines give 3× average
			// damage.
			BigNumber damage = PlayerCreatureSystem.Instance.AverageDamage * (BigNumber)MonoSingleton<GlobalStatSystem>.Instance.SpikyVines;
			s.InsertCallback(0.2f, delegate
			{
				// The hit animation plays only when some damage was actually dealt.
				if (activeMonster.ReceiveDamage(damage) > BigNumber.ZERO)
				{
					activeMonster.animationController.PlayRandomHitAnimation();
				}
			});
		}
		for (int i = 0; i < flowers.Length; i++)
		{
			BossObstacleParts bossObstacleParts = flowers[i];
			// Each flower starts at a random 0–0.2 s offset so they don't move in unison.
			s.InsertCallback(Random.Range(0f, 0.2f), bossObstacleParts.PlayAttackAnimation);
		}
		s.Play();
	}
}
