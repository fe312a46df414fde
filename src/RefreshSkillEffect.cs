using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Flash over a skill button: the glow appears at full alpha and fades out over fadeDuration, then
/// the trigger and complete events fire and the effect hides.
/// </summary>
public class RefreshSkillEffect : VisualEffect
{
	public tk2dBaseSprite glowSprite;

	public float fadeDuration = 0.5f;

	public override void PlayEffect(Action onCompleteHandler = null, Action onTriggerHandler = null)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		base.gameObject.SetActive(true);
		glowSprite.DOKill();
		glowSprite.SetAlpha(1f);
		glowSprite.DOToAlpha(0f, fadeDuration).OnComplete(delegate
		{
			base.gameObject.SetActive(false);
			InvokeTriggerEvent();
			InvokeCompleteEvent();
		});
	}
}
