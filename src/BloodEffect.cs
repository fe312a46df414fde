/*
 * Blood splash: the sprite's own scale grows from zero to one in 0.2s, the sprite then fades out
 * over 1s, and the object hides at 1.2s.
 */
using System;
using DG.Tweening;

public class BloodEffect : VisualEffect
{
	public tk2dBaseSprite sprite;

	public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		// Resets to zero scale and full alpha, so that a replay starts from the beginning.
		this.sprite.scale = UnityEngine.Vector3.zero;
		this.sprite.SetAlpha(1f);
		DOTween.Sequence().Append(DOTweenUtils.DOToScale(this.sprite, UnityEngine.Vector3.one, 0.2f)).Append(DOTweenUtils.DOToAlpha(this.sprite, 0f, 1f)).OnComplete(delegate
		{
			base.gameObject.SetActive(false);
		});
		base.gameObject.SetActive(true);
	}
}
