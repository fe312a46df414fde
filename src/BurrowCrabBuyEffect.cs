/*
 * Pop-up for buying a burrow crab. A glow spins forever from Awake. Each play grows the glow and
 * icon, holds them, shrinks them, and then hides the object, playing a purchase sound at the
 * start.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class BurrowCrabBuyEffect : VisualEffect
{
	public tk2dUIItem overlay;

	public Transform glowEffectContainer;

	public Transform iconContainer;

	private void Awake()
	{
		// Turns the glow by -30 degrees per second, and the angle keeps accumulating without end.
		this.glowEffectContainer.DORotate(new Vector3(0f, 0f, -30f), 1f, RotateMode.Fast).SetRelative().SetLoops(-1, LoopType.Incremental);
	}

	public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		// Zero scale at the start makes each play pop in from nothing.
		this.glowEffectContainer.localScale = Vector3.zero;
		this.iconContainer.localScale = Vector3.zero;
		// Grow 0–0.3s, hold until 1.3s, shrink until 1.6s, then deactivate.
		DOTween.Sequence().Append(this.glowEffectContainer.DOScale(1f, 0.3f)).Join(this.iconContainer.DOScale(1f, 0.3f)).AppendInterval(1f).Append(this.glowEffectContainer.DOScale(0f, 0.3f)).Join(this.iconContainer.DOScale(0f, 0.3f)).OnComplete(delegate
		{
			base.gameObject.SetActive(false);
		});
		base.gameObject.SetActive(true);
		// The sound starts together with the animation.
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT, false, 1f);
	}
}
