using System;
using DG.Tweening;
using UnityEngine;

public class QueenFrenzyEffect : VisualEffect
{
  public tk2dSprite[] sprites;
  public float minAlpha;
  public float maxAlpha;
  public float tweenDuration;
  public GameObject wingsObject;

  /// <summary>
  /// Enabling the object starts the pulse and disabling it stops it.
  /// </summary>
  private void OnEnable() => this.PlayEffect();

  private void OnDisable() => this.StopEffect();

  public override void PlayEffect(Action onCompleteHandler = null, Action onTriggerHandler = null)
  {
    base.PlayEffect(onCompleteHandler, onTriggerHandler);
    // Tweens tagged with this id are removed first, so repeated enables don't stack looping
    // sequences.
    if (DOTween.IsTweening(this))
      this.DOKill();
    Sequence s = DOTween.Sequence();
    for (int index = 0; index < this.sprites.Length; ++index)
    {
      this.sprites[index].SetAlpha(this.minAlpha);
      s.Insert(0.0f, this.sprites[index].DOToAlpha(this.maxAlpha, this.tweenDuration));
    }
    // This loops forever, easing every sprite minAlpha→maxAlpha→minAlpha, and is tagged so
    // StopEffect can find it.
    s.SetEase<Sequence>(Ease.InOutSine).SetLoops<Sequence>(-1, LoopType.Yoyo).SetId<Sequence>(this).SetRecyclable<Sequence>();
  }

  public override void StopEffect()
  {
    base.StopEffect();
    if (!DOTween.IsTweening(this))
      return;
    this.DOKill();
  }

  public void SetIsEnhanced(bool isEnhanced) => this.wingsObject.SetActiveWithCheck(isEnhanced);
}
