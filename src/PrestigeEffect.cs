using System;
using DG.Tweening;
using UnityEngine;

public class PrestigeEffect : VisualEffect
{
  public tk2dBaseSprite[] crabSprite;
  public Transform crabSpriteTransform;
  public GameObject vacuumEffectPrefab;
  public GameObject explodeEffectPrefab;
  public bool tuneDownVolume;

  public override void PlayEffect(Action onCompleteHandler = null, Action onTriggerHandler = null)
  {
    base.PlayEffect(onCompleteHandler, onTriggerHandler);
    this.gameObject.SetActive(true);
    // Kills the sequence tagged with this object's id, so a replay restarts from the reset state
    // instead of running alongside the old one.
    DOTween.Kill(this, false);
    this.vacuumEffectPrefab.SetActive(false);
    this.explodeEffectPrefab.SetActive(false);
    for (int index = 0; index < this.crabSprite.Length; ++index)
    {
      this.crabSprite[index].SetAlpha(0.0f);
      this.crabSprite[index].gameObject.SetActive(true);
    }
    Sequence s = DOTween.Sequence().SetId<Sequence>(this);
    s.AppendCallback(() =>
    {
      if (this.tuneDownVolume)
      {
        MonoSingleton<AudioManager>.Instance.TuneDownBgm(0.1f, 0.5f);
        MonoSingleton<AudioManager>.Instance.TuneSFX(0.1f, 0.5f);
      }
      MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.PRESTIGE, true);
    });
    // Sprite 0 fades in alone. The loop below covers only the middle sprites, because the last two
    // are reserved for the explosion. The array needs at least two sprites.
    s.Append(this.crabSprite[0].DOToAlpha(1f, 0.2f));
    s.AppendCallback(() => this.vacuumEffectPrefab.SetActive(true));
    for (int index = 1; index < this.crabSprite.Length - 1; ++index)
    {
      s.AppendInterval(0.3f);
      s.Append(this.crabSprite[index].DOToAlpha(1f, 0.2f));
      s.AppendCallback(() => this.crabSpriteTransform.DOShakePosition(0.2f, 10f, 20));
    }
    s.AppendInterval(1f);
    s.AppendCallback(() => this.vacuumEffectPrefab.GetComponent<ParticleSystem>().Stop());
    // The trigger waits for this 2s shake.
    s.Append(DOTween.Shake(() => this.crabSpriteTransform.position, x => this.crabSpriteTransform.position = x, 2f, 30f, 30));
    s.AppendCallback(() =>
    {
      this.explodeEffectPrefab.SetActive(true);
      this.InvokeTriggerEvent();
    });
    s.AppendInterval(0.1f);
    // Sprites 0 to Length-3 vanish, the last sprite shows at once and the second-to-last fades, so
    // the final sprite replaces the build-up.
    s.AppendCallback(() =>
    {
      for (int index = 0; index < this.crabSprite.Length - 2; ++index)
        this.crabSprite[index].SetAlpha(0.0f);
      this.crabSprite[this.crabSprite.Length - 1].SetAlpha(1f);
      this.crabSprite[this.crabSprite.Length - 2].DOToAlpha(0.0f, 0.2f);
    });
    s.AppendInterval(1f);
    s.Append(this.crabSprite[this.crabSprite.Length - 1].DOToAlpha(0.0f, 1f));
    s.OnComplete(() =>
    {
      // Audio is raised back only if it was lowered at the start.
      if (this.tuneDownVolume)
      {
        MonoSingleton<AudioManager>.Instance.TuneUpBgm(1f, 0.5f);
        MonoSingleton<AudioManager>.Instance.TuneSFX(1f, 0.5f);
      }
      this.gameObject.SetActive(false);
      this.InvokeCompleteEvent();
    });
    s.Play<Sequence>();
  }
}
