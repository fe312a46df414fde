using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// One-tap popup: scales a sticker in under a spinning glow, and a tap on the overlay scales it out
/// and reports completion.
/// </summary>
public class CoopReptileEventCompleteEffect : VisualEffect
{
    public tk2dUIItem overlay;
    public Transform glowEffectContainer;
    public Transform iconContainer;
    [Path(PathAttribute.PresetPath.Resources)]
    public string spritePath;

    GameObject stickerObject;

    void Awake()
    {
        // Incremental loops add -30 degrees each second, so the glow spins for as long as the
        // object lives.
        glowEffectContainer.DORotate(new Vector3(0, 0, -30), 1f).SetRelative().SetLoops(-1, LoopType.Incremental);
        overlay.OnClick += OverlayClickHandler;
    }

    void OverlayClickHandler()
    {
        StopEffect();
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        // The overlay stays off until the scale-in ends, so a tap cannot start the scale-out
        // halfway.
        overlay.enabled = false;

        glowEffectContainer.localScale = Vector3.zero;
        iconContainer.localScale = Vector3.zero;

        // The sticker is created once and reused on later plays.
        InitSticker();

        DOTween.Sequence().
            Append(glowEffectContainer.DOScale(1f, 0.3f)).
            Join(iconContainer.DOScale(1f, 0.3f)).
            OnComplete(() => overlay.enabled = true);
        gameObject.SetActive(true);
    }

    public override void StopEffect()
    {
        base.StopEffect();

        DOTween.Sequence().
            Append(glowEffectContainer.DOScale(0f, 0.3f)).
            Join(iconContainer.DOScale(0f, 0.3f)).
            OnComplete(() =>
            {
                gameObject.SetActive(false);
                // Completion is reported only after the popup has scaled out and been hidden.
                InvokeCompleteEvent();

                overlay.enabled = false;
            });
    }

    void InitSticker()
    {

        if (stickerObject == null)
        {
            stickerObject = Instantiate(Resources.Load<GameObject>(spritePath));
            stickerObject.transform.SetParent(iconContainer);
            stickerObject.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        }
    }
}
