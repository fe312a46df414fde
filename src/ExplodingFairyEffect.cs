using System;
using DG.Tweening;
using UnityEngine;

public class ExplodingFairyEffect : VisualEffect
{
    public SpecialCreature specialCreature;
    public SpriteRenderer spriteRenderer;
    public Collider2D effectCollider;
    public float duration = 0f;
    public float alphaStart = 0f;
    public float alphaEnd = 0f;
    public float scaleEnd = 0f;

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        // This completes the previous play's sequence, tagged with SetId(this), so it finishes
        // before the values reset.
        this.DOKill(true);

        // The fade begins at 75% of the duration: a duration of 1 fades from 0.75s to 1s.
        var alphaDuration = duration * 0.75f;
        spriteRenderer.SetAlpha(alphaStart);
        transform.localScale = Vector3.zero;
        // Damage is recalculated on every play from the current average damage.
        specialCreature.damage = PlayerCreatureSystem.Instance.AverageDamage
                                    * MonoSingleton<GlobalStatSystem>.Instance.ExplodingFairy;

        DOTween.Sequence().
            SetId(this).
            Insert(0f, transform.DOScale(scaleEnd, duration)).
            Insert(alphaDuration, spriteRenderer.DOToAlpha(alphaEnd, duration - alphaDuration)).
            SetEase(Ease.OutQuad).
            OnComplete(() => {
                gameObject.SetActive(false);
            });
        
        gameObject.SetActive(true);
    }
}
