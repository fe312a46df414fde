using System;
using DG.Tweening;
using UnityEngine;

public class EvolveEffect : VisualEffect
{
    public Transform flylight1;
    public Transform flylight2;
    public tk2dSlicedSprite flylightSprite1;
    public tk2dSlicedSprite flylightSprite2;
    public Transform glow;
    public Transform creatureSpriteTransform;
    public tk2dBaseSprite creatureSprite;

    tk2dSpriteData evolvedSpriteData;

    /// <summary>
    /// Every value the sequence changes is reset here, so the reused object looks the same on each
    /// play.
    /// </summary>
    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        // The lights start 800 units to either side and meet at the centre between 0.1s and 0.3s.
        flylight1.SetLocalPositionX(-800f);
        flylight2.SetLocalPositionX(800f);
        creatureSpriteTransform.localScale = Vector3.zero;
        creatureSprite.SetAlpha(1f);
        glow.localScale = Vector3.zero;
        flylightSprite1.SetDimensionX(280f);
        flylightSprite2.SetDimensionX(280f);
        flylightSprite1.SetAlpha(1f);
        flylightSprite2.SetAlpha(1f);

        // Timeline: creature grows 0 to 0.2s, lights meet 0.1 to 0.3s, then 0.3 to 0.5s the lights
        // narrow from 280 to 80 and fade as the glow grows.
        DOTween.Sequence().
            Append(creatureSpriteTransform.DOScale(1f, 0.2f)).
            Insert(0.1f, flylight1.DOLocalMoveX(0, 0.2f)).
            Join(flylight2.DOLocalMoveX(0, 0.2f)).
            Append(flylightSprite1.DODimensionsX(80f, 0.2f)).
            Join(flylightSprite2.DODimensionsX(80f, 0.2f)).
            Join(flylightSprite1.DOToAlpha(0f, 0.2f)).
            Join(flylightSprite2.DOToAlpha(0f, 0.2f)).
            Join(glow.DOScale(1f, 0.2f)).
            Join(creatureSpriteTransform.DOShakePosition(0.2f, new Vector3(20, 20, 0), 30, 90f, false, true)).
            Join(creatureSpriteTransform.DOShakeRotation(0.2f, new Vector3(0, 0, 30), 30, 90f, true)).
            AppendCallback(() =>
            {
                // The sprite swaps at 0.5s, while the glow covers it and the creature shakes.
                creatureSprite.SetSprite(evolvedSpriteData);
            }).
            AppendInterval(0.5f).
            Append(glow.DOScale(0f, 0.2f)).
            AppendCallback(() => InvokeTriggerEvent()).
            Append(creatureSpriteTransform.DOScale(4f, 0.2f)).
            Join(creatureSprite.DOToAlpha(0f, 0.2f)).
            OnComplete(() =>
            {
                gameObject.SetActive(false);
                InvokeCompleteEvent();
            });

        // A separate 2s tween keeps the glow turning past the 1.4s sequence.
        glow.DORotate(new Vector3(0, 0, -90), 2f, RotateMode.WorldAxisAdd);

        gameObject.SetActive(true);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.EVOLVE_SUCCESS);
    }

    /// <summary>
    /// Call this before PlayEffect; the swap uses whatever the last call stored.
    /// </summary>
    public void SetSprite(tk2dSpriteData currentSpriteData, tk2dSpriteData evolvedSpriteData)
    {
        this.evolvedSpriteData = evolvedSpriteData;

        creatureSprite.SetSprite(currentSpriteData);
    }
}
