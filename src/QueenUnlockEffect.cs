using System;
using DG.Tweening;
using UnityEngine;

public class QueenUnlockEffect : VisualEffect
{
  public tk2dSlicedSprite sprite;

  public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
  {
    base.PlayEffect(onCompleteHandler, onTriggerHandler);
    // This starts 1800 above the current position, and the relative move below drops it by exactly
    // 1800. It lands where it started only if it was at rest when called.
    this.gameObject.transform.SetLocalPositionY(this.gameObject.transform.localPosition.y + 1800f);
    this.sprite.SetDimensionX(280f);
    this.sprite.SetAlpha(1f);
    this.gameObject.SetActive(true);
    // On landing, the trigger fires with a camera shake, then the sprite narrows from 280 to 80
    // while fading out over 0.3s; a second later it hides and completes.
    DOTween.Sequence().Append(this.gameObject.transform.DOLocalMoveY(-1800f, 0.3f).SetRelative<Tweener>()).AppendCallback(() =>
    {
      this.InvokeTriggerEvent();
      MonoSingleton<GameManager>.Instance.ShakeCamera(0.2f, 15f, 20, 40f, 2);
    }).Append(DOTween.To(() => this.sprite.dimensions.x, x => this.sprite.dimensions = new Vector2(x, this.sprite.dimensions.y), 80f, 0.3f)).Join(this.sprite.DOToAlpha(0.0f, 0.3f)).AppendInterval(1f).AppendCallback(() =>
    {
      this.gameObject.SetActive(false);
      this.InvokeCompleteEvent();
    });
  }
}
