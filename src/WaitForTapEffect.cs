using System;
using DG.Tweening;
using UnityEngine;

public class WaitForTapEffect : VisualEffect
{
	private int tapCount;

	public override void PlayEffect(Action onCompleteHandler = null, Action onTriggerHandler = null)
	{
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		base.gameObject.SetActive(true);
		// Punches once every 1.2 s (0.7 s wait + 0.5 s punch) until stopped. The target is this,
		// so DOTween.Kill(this) ends it.
		DOTween.Sequence().AppendInterval(0.7f).Append(base.transform.DOPunchScale(Vector3.one * 0.5f, 0.5f, 10, 0f))
			.SetLoops(-1)
			.SetTarget(this);
		tapCount = 0;
		MonoSingleton<InputManager>.Instance.OnTap += TapHandler;
	}

	private void TapHandler(Vector3 tapPosition)
	{
		// The first five taps are only counted. The sixth tap stops the effect.
		if (tapCount < 5)
		{
			tapCount++;
		}
		else
		{
			StopEffect();
		}
	}

	public override void StopEffect()
	{
		base.StopEffect();
		base.gameObject.SetActive(false);
		DOTween.Kill(this);
		// Unsubscribe so later taps no longer reach TapHandler.
		MonoSingleton<InputManager>.Instance.OnTap -= TapHandler;
	}
}
