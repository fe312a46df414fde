using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class QueenDigEffect : VisualEffect
{
  public tk2dBaseSprite sprite;
  public tk2dSpriteAnimator animator;
  [FormerlySerializedAs("particleSystem")]
  public ParticleSystem effectsParticleSystem;

  public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
  {
    base.PlayEffect(onCompleteHandler, onTriggerHandler);
    this.sprite.DOKill();
    this.sprite.SetAlpha(1f);
    this.animator.Play();
    // The 3s fade ends by calling StopEffect, which hides the object.
    this.sprite.DOToAlpha(0.0f, 3f).OnComplete(() => this.StopEffect());
    this.gameObject.SetActive(true);
  }

  public override void StopEffect()
  {
    base.StopEffect();
    this.animator.Stop();
    // Killing the fade here keeps an early stop from letting it finish later and stop again.
    this.sprite.DOKill();
    this.gameObject.SetActive(false);
  }
}
