/*
 * Flashes a sliced line sprite over a completed bingo line. The line fades in and out, and then
 * the handler passed in is called and the object is deactivated.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class BingoLineCompleteEffect : VisualEffect
{
	public tk2dSlicedSprite lineSprite;
	private Vector3 leftEnd;
	private Vector3 rightEnd;

    public void SetLength(float length)
    {
        // Sets only the sliced sprite's X dimension, so its height and border slices are kept.
        lineSprite.SetDimensionX(length);
    }

	public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
	{
        
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		this.lineSprite.SetAlpha(0f);
		// Fades in over 0.5s and out over 1.5s, finishing at 2s. The passed handler is called
		// directly, before deactivation.
		DOTween.Sequence().Append(DOTweenUtils.DOToAlpha(this.lineSprite, 1f, 0.5f)).Append(DOTweenUtils.DOToAlpha(this.lineSprite, 0f, 1.5f)).OnComplete(delegate
		{
			if (onCompleteHandler != null)
			{
				onCompleteHandler();
			}

			this.gameObject.SetActiveWithCheck(false);
		});
		this.gameObject.SetActiveWithCheck(true);
	}
}
