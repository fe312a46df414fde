using System;
using DG.Tweening;
using UnityEngine;

public class CoopSceneTransitionInEffect : VisualEffect
{
    public GameObject effectObject;
    public tk2dBaseSprite sprite;

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        // Alpha drops to zero before the sprite is shown, so it never appears at full opacity.
        sprite.SetAlpha(0f);
        sprite.gameObject.SetActive(true);

        DOTween.Sequence().
            Append(sprite.DOToAlpha(1f, 0.5f)).
            AppendCallback(() => InvokeCompleteEvent());

        effectObject.SetActive(true);
    }
}
