using System;
using DG.Tweening;
using UnityEngine;

public class PearlCrabEffect : VisualEffect
{
  public int gemAmount;
  public Transform[] crabTransforms;
  public ParticleSystem[] pearlExplodeParticleSystems;
  public AnimationCurve verticalPositiveEasingCurve;
  public AnimationCurve verticalNegativeEasingCurve;

  public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
  {
    base.PlayEffect(onCompleteHandler, onTriggerHandler);
    int[] array = new int[this.crabTransforms.Length];
    // Each crab carries gemAmount / crab count, and the first (gemAmount % count) crabs carry one
    // extra. For example, 10 gems over 3 crabs gives 4, 3, 3. crabTransforms must not be empty, or
    // the modulo divides by zero.
    int num1 = this.gemAmount % this.crabTransforms.Length;
    for (int index = 0; index < this.crabTransforms.Length; ++index)
    {
      array[index] = this.gemAmount / this.crabTransforms.Length;
      if (index < num1)
        ++array[index];
    }
    Sequence s = DOTween.Sequence();
    for (int index1 = 0; index1 < this.crabTransforms.Length; ++index1)
    {
      // pearlExplodeParticleSystems must be at least as long as crabTransforms.
      ParticleSystem pearlExplodeParticle = this.pearlExplodeParticleSystems[index1];
      Transform crab = this.crabTransforms[index1];
      crab.gameObject.SetActive(true);
      int gemAmountForCurrentCrab = array[index1];
      if (index1 == 0)
      {
        crab.localPosition = new Vector3(0.0f, -1300f, 0.0f);
      }
      else
      {
        // Crab 0 starts centred. The rest alternate left and right in pairs, each pair 150 further
        // out and 150 lower. Index 1 goes to (-150, -1450), index 2 to (150, -1450), and index 3
        // to (-300, -1600).
        int num2 = (index1 - 1) / 2 + 1;
        int num3 = index1 % 2 * -2 + 1;
        crab.localPosition = new Vector3((float) (150 * num2 * num3), (float) (-150 * num2 - 1300), 0.0f);
      }
      // All crabs start rising at time 0.
      s.Insert(0.0f, (Tween) crab.DOLocalMoveY(1600f, 2.5f).SetRelative<Tweener>().SetEase<Tweener>(Ease.OutQuad).OnComplete(() =>
      {
        MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(gemAmountForCurrentCrab, 5, MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(crab.position), new float?(-40f));
        crab.gameObject.SetActive(false);
        pearlExplodeParticle.transform.position = MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(crab.position);
        pearlExplodeParticle.Play();
      }));
    }
    // This is appended after the inserts, so it runs once the slowest 2.5s rise has ended.
    s.AppendCallback((TweenCallback) (() =>
    {
      MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.PEARL_CRAB_WINGS_LOOP);
      MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLLECT_ACHIEVEMENT);
    }));
    s.AppendInterval(2f);
    s.OnComplete((TweenCallback) (() => this.gameObject.SetActive(false)));
    this.gameObject.SetActive(true);
    MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.PEARL_CRAB_WINGS_LOOP);
  }
}
