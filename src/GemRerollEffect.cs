using DG.Tweening;
using System;
using UnityEngine;

public class GemRerollEffect : VisualEffect 
{
	public tk2dUIItem overlay;
    public tk2dBaseSprite gemSprite;
    public tk2dTextMesh gemCountText;
    public ParticleSystem particleSystem1;
    public ParticleSystem particleSystem2;
    public ParticleSystem particleSystem3;
    public CrystalData crystalUsed;
    public CrystalData crystalAcquired;

    private bool isWaitingToStop;

	private void Awake()
	{
		overlay.OnClick += OverlayClickHandler;
	}

	private void OverlayClickHandler()
	{
		// Taps are ignored until the whole sequence has finished.
		if(isWaitingToStop)
			StopEffect();
	}

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        gemSprite.transform.localScale = Vector3.zero;
        gemSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(crystalUsed));
        var usedCurrentCount = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByIndex(crystalUsed.crystalIndex).crystalCount;
        // Counts are read after the reroll is applied, so the earlier values are rebuilt. The used
        // gem had one more and the acquired one had one fewer, e.g. used 4 shows 5 first, then 4.
        var usedPreviousCount = usedCurrentCount + 1;
        var acquiredCurrentCount = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByIndex(crystalAcquired.crystalIndex).crystalCount;
        var acquiredPreviousCount = acquiredCurrentCount - 1;
        gemCountText.SetText(usedPreviousCount.ToString());

        var sequenceFirst = DOTween.Sequence();
                // Timeline: grow 0.5 s, wait 0.3 s, show and punch the used count, particles 1
                // with sound, switch to particles 2 after 0.5 s, shake 2 s, then swap to the
                // acquired gem. Its count ticks up 1 s later and is punched, then the effect waits
                // for a tap.
                sequenceFirst.Append(gemSprite.transform.DOScale(1f, 0.5f).SetEase(Ease.InSine))
                .AppendInterval(0.3f)
                .AppendCallback(delegate
                    {
                        gemCountText.SetText(usedCurrentCount.ToString());
                    })
                .Append(gemCountText.transform.DOPunchScale(Vector3.one * 2f, 0.5f, 1, 1f).SetEase(Ease.InOutSine))
                .AppendCallback(delegate
                    {
                        particleSystem1.Play();
                        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.GEM_REROLL);
                    })
                .AppendInterval(0.5f)
                .AppendCallback(delegate
                    {
                        particleSystem2.Play();
                        particleSystem1.Stop();
                    })
                .Append(gemSprite.transform.DOShakePosition(2f, new Vector3(20f, 20f, 0f)))
                .AppendCallback(delegate
                    {
                        particleSystem2.Stop();
                        particleSystem3.Play();

                        gemSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(crystalAcquired));
                        gemCountText.SetText(acquiredPreviousCount.ToString());
                    })
                .AppendInterval(1f)
                .AppendCallback(delegate
                    {
                        gemCountText.SetText(acquiredCurrentCount.ToString());
                    })
                .Append(gemCountText.transform.DOPunchScale(Vector3.one * 2f, 0.5f, 1, 1f).SetEase(Ease.InOutSine))
                .AppendCallback(delegate
                    {
                        isWaitingToStop = true;
                    });

        gameObject.SetActiveWithCheck(true);
    }

    public override void StopEffect()
    {
        base.StopEffect();

        // Cleared first so another tap during the 0.3 s shrink does not stop it again.
        isWaitingToStop = false;
        particleSystem1.Stop();
        particleSystem2.Stop();
        particleSystem3.Stop();

        gemSprite.transform.DOScale(0f, 0.3f)
            .OnComplete(() =>
            {
                gameObject.SetActiveWithCheck(false);
            })
            .SetEase(Ease.InSine);
    }
}
