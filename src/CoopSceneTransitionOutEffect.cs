using System;
using DG.Tweening;
using UnityEngine;

public class CoopSceneTransitionOutEffect : VisualEffect
{
    public GameObject effectObject;
    public tk2dBaseSprite sprite;

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        // This fades the sprite shown by the transition-in effect back out.
        DOTween.Sequence().
            Append(sprite.DOToAlpha(0f, 0.5f)).
            AppendCallback(() =>
            {
                sprite.gameObject.SetActive(false);
                effectObject.SetActive(false);
                // Both objects are hidden before the complete event fires.
                InvokeCompleteEvent();
            });
    }
}
