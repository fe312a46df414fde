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
    int[] gemsPerCrab = new int[this.crabTransforms.Length];
    // Each crab carries gemAmount / crab count, and the first (gemAmount % count) crabs carry one
    // extra. For example, 10 gems over 3 crabs gives 4, 3, 3. crabTransforms must not be empty, or
    // the modulo divides by zero.
    int extraGemCrabs = this.gemAmount % this.crabTransforms.Length;
    for (int index = 0; index < this.crabTransforms.Length; ++index)
    {
      gemsPerCrab[index] = this.gemAmount / this.crabTransforms.Length;
      if (index < extraGemCrabs)
        ++gemsPerCrab[index];
    }
    Sequence s = DOTween.Sequence();
    for (int index = 0; index < this.crabTransforms.Length; ++index)
    {
      // pearlExplodeParticleSystems must be at least as long as crabTransforms.
      ParticleSystem pearlExplodeParticle = this.pearlExplodeParticleSystems[index];
      Transform crab = this.crabTransforms[index];
      crab.gameObject.SetActive(true);
      int gemAmountForCurrentCrab = gemsPerCrab[index];
      if (index == 0)
      {
        crab.localPosition = new Vector3(0.0f, -1300f, 0.0f);
      }
      else
      {
        // Crab 0 starts centred. The rest alternate left and right in pairs, each pair 150 further
        // out and 150 lower. Index 1 goes to (-150, -1450), index 2 to (150, -1450), and index 3
        // to (-300, -1600).
        int pairIndex = (index - 1) / 2 + 1;
        int side = index % 2 * -2 + 1;
        crab.localPosition = new Vector3(150 * pairIndex * side, -150 * pairIndex - 1300, 0.0f);
      }
      // All crabs start rising at time 0.
      s.Insert(0.0f, crab.DOLocalMoveY(1600f, 2.5f).SetRelative<Tweener>().SetEase<Tweener>(Ease.OutQuad).OnComplete(() =>
      {
        MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(gemAmountForCurrentCrab, 5, MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(crab.position), new float?(-40f));
        crab.gameObject.SetActive(false);
        pearlExplodeParticle.transform.position = MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(crab.position);
        pearlExplodeParticle.Play();
      }));
    }
    // This is appended after the inserts, so it runs once the slowest 2.5s rise has ended.
    s.AppendCallback(() =>
    {
      MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.PEARL_CRAB_WINGS_LOOP);
      MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLLECT_ACHIEVEMENT);
    });
    s.AppendInterval(2f);
    s.OnComplete(() => this.gameObject.SetActive(false));
    this.gameObject.SetActive(true);
    MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.PEARL_CRAB_WINGS_LOOP);
  }
}
