using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class VoltronCrabSubEffect : VisualEffect
{
	public tk2dSlicedSprite sprite;

	[FormerlySerializedAs("particleSystem")]
	public GameObject effectsParticleSystem;

	/// <summary>
	/// Each play resets the beam below the screen at full width and opacity, so replays look the
	/// same.
	/// </summary>
	public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		sprite.transform.SetLocalPositionY(-1750f);
		sprite.dimensions = new Vector2(280f, sprite.dimensions.y);
		sprite.SetAlpha(1f);
		base.gameObject.SetActive(true);
		DOTween.Sequence().Append(sprite.transform.DOLocalMoveY(27.5f, 0.2f)).AppendCallback(delegate
		{
			InvokeTriggerEvent();
			effectsParticleSystem.SetActive(true);
		})
			.Append(DOTween.To(() => sprite.dimensions.x, delegate(float x)
			{
				sprite.dimensions = new Vector2(x, sprite.dimensions.y);
			}, 80f, 0.4f)).Join(sprite.DOToAlpha(0f, 0.4f))
			.AppendInterval(1f)
			.AppendCallback(delegate
			{
				base.gameObject.SetActive(false);
			});
	}
}
