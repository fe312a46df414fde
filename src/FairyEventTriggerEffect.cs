using UnityEngine;
using DG.Tweening;
using System;

public class FairyEventTriggerEffect : VisualEffect
{
    public tk2dUIItem overlay;
    public Transform glowEffectContainer;
    public Transform iconContainer;

    void Awake()
    {
        // Spins 30 degrees per second forever, started once here and killed in OnDestroy.
        glowEffectContainer.DORotate(new Vector3(0f, 0f, -30f), 1f).SetRelative().SetLoops(-1, LoopType.Incremental);
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        glowEffectContainer.localScale = Vector3.zero;
        iconContainer.localScale = Vector3.zero;

        // Grow 0.3 s, hold 1 s, shrink 0.3 s, so completion fires 1.6 s after the call.
        DOTween.Sequence()
               .Append(glowEffectContainer.DOScale(1f, 0.3f)).Join(iconContainer.DOScale(1f, 0.3f)).AppendInterval(1f)
               .Append(glowEffectContainer.DOScale(0f, 0.3f)).Join(iconContainer.DOScale(0f, 0.3f))
               .OnComplete(delegate
                   {
                       gameObject.SetActive(false);

                       InvokeCompleteEvent();
                   }
               );

        gameObject.SetActive(true);

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT);
    }

    private void OnDestroy()
    {
        glowEffectContainer.DOKill(false);
    }
}
