using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Gild celebration: a light drops onto the frame, the frame grows, and the level text steps from
/// the old value to the new one. A tap closes it only after the new level is shown.
/// </summary>
public class EvolutionGildEffect : VisualEffect
{
    public tk2dBaseSprite crabSprite;
    public tk2dTextMesh crabNameText;
    public tk2dTextMesh gildLevelText;
    public tk2dBaseSprite nameFrameSprite;
    public Transform frameTransform;
    public Transform flylight;
    public ParticleSystem sprinkleParticleSystem;
    public tk2dUIItem overlayUiItem;
    public string evolutionShortKey;

    bool isWaitingToStop;

    void Awake()
    {
        overlayUiItem.OnClick += OverlayClickHandler;
    }

    void OverlayClickHandler()
    {
        // Taps before the new level appears are ignored.
        if (isWaitingToStop)
        {
            StopEffect();
        }
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        var evolutionCreatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(evolutionShortKey);

        crabSprite.SetSprite(evolutionCreatureInfo.creatureData.upgradeThumbnail);
        crabNameText.SetText(evolutionCreatureInfo.CreatureName);
        // The old level shows first: for gildLevel 3 the text reads 2, then 3.
        gildLevelText.SetText((evolutionCreatureInfo.gildLevel - 1).ToString());
        // The light starts 700 units above the frame and falls onto it in 0.5s.
        flylight.SetLocalPositionY(frameTransform.localPosition.y + 700);
        flylight.gameObject.SetActiveWithCheck(true);

        frameTransform.localScale = Vector3.zero;
        DOTween.Sequence().
            AppendCallback(() =>
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SPECIAL_TEMPORAL_CRAB);
            }).
            Append(flylight.DOLocalMoveY(frameTransform.localPosition.y, 0.5f).SetEase(Ease.InCubic)).
            AppendCallback(() =>
            {
                flylight.gameObject.SetActiveWithCheck(false);
                sprinkleParticleSystem.Play();
            }).
            Append(frameTransform.DOScale(1f, 0.3f).SetEase(Ease.InCubic)).
            AppendInterval(0.3f).
            AppendCallback(() =>
            {
                gildLevelText.SetText(evolutionCreatureInfo.gildLevel.ToString());
                isWaitingToStop = true;
            }).
            Append(gildLevelText.transform.DOPunchScale(Vector3.one * 2, 0.5f, 1).SetEase(Ease.InOutCubic));

        gameObject.SetActiveWithCheck(true);
    }

    public override void StopEffect()
    {
        base.StopEffect();

        // Clearing the flag stops further taps from restarting the scale-out.
        isWaitingToStop = false;
        frameTransform.DOScale(0f, 0.5f).SetEase(Ease.InSine).
            OnComplete(() =>
            {
                gameObject.SetActiveWithCheck(false);
            });
    }
}
