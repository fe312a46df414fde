using DG.Tweening;
using UnityEngine;

public class BossObstacleParts : MonoBehaviour
{
	public Transform targetTransform;

	public float rotateSpeedMin;

	public float rotateSpeedMax;

	private Tween attackTween;

	private Vector3 startingScale;

	private void Start()
	{
		// A random start angle keeps parts from spinning in sync.
		targetTransform.localEulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));
		// Rotates a random number of degrees each 1 s loop. Incremental loops turn this into a
		// steady spin at that many degrees per second.
		targetTransform.DOLocalRotate(new Vector3(0f, 0f, Random.Range(rotateSpeedMin, rotateSpeedMax)), 1f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear)
			.SetLoops(-1, LoopType.Incremental);
		startingScale = targetTransform.localScale;
		// AutoKill is off so the tween can be restarted: 0.2 s out to 1.5× scale, then 0.6 s back.
		attackTween = DOTween.Sequence().Append(targetTransform.DOScale(startingScale * 1.5f, 0.2f).SetEase(Ease.InOutElastic)).Append(targetTransform.DOScale(startingScale, 0.6f).SetEase(Ease.Linear))
			.SetAutoKill(false);
	}

	public void PlayAttackAnimation()
	{
		// attackTween stays null until Start has run.
		if (attackTween != null)
		{
			attackTween.Restart();
		}
	}

	public Tween GetAttackAnimation()
	{
		// Rewound to the start scale before it is handed out.
		attackTween.Rewind();
		return attackTween;
	}
}
