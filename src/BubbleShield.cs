using DG.Tweening;
using UnityEngine;

public class BubbleShield : MonoBehaviour
{
	public tk2dSprite sprite;

	public float minAlpha;

	public float maxAlpha;

	public float tweenDuration;

	private void OnEnable()
	{
		// Each enable restarts the pulse from minAlpha. It loops until OnDisable kills it by id.
		sprite.SetAlpha(minAlpha);
		sprite.DOToAlpha(maxAlpha, tweenDuration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo)
			.SetRecyclable()
			.SetId(this);
	}

	private void OnDisable()
	{
		if (DOTween.IsTweening(this))
		{
			this.DOKill();
		}
	}
}
