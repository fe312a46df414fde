using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Tap-driven reward popup in five steps: three currencies shown one at a time, then the crab skin,
/// then hide. Each tap advances one step.
/// </summary>
public class EasterEventRewardEffect : VisualEffect
{
    const string AMOUNT_FORMAT = "x{0}";

    public tk2dUIItem overlay;
    public Transform currencyContainerTransform;
    public Transform currencyGlowEffectContainer;
    public Transform currencyIconContainer;
    public Transform crabContainerTransform;
    public Transform crabGlowEffectContainer;
    public Transform crabIconContainer;
    public GameObject pearlIconObject;
    public GameObject gemIconObject;
    public GameObject genePointIconObject;
    public tk2dTextMesh currencyAmountText;
    public tk2dBaseSprite crabSkinSprite;
    public tk2dTextMesh crabSkinNameText;

    public int gemAmount;
    public int crystalAmount;
    public int skillPointAmount;

    public CrystalData[] crystalDataList;

    int step = 1;

    void Awake()
    {
        currencyGlowEffectContainer.DORotate(new Vector3(0, 0, -30), 1f).SetRelative().SetLoops(-1, LoopType.Incremental);
        crabGlowEffectContainer.DORotate(new Vector3(0, 0, -30), 1f).SetRelative().SetLoops(-1, LoopType.Incremental);
        overlay.OnClick += OverlayClickHandler;
    }

    void OverlayClickHandler()
    {
        // The overlay stays off until the step's sequence ends, so taps during a tween cannot skip
        // a step.
        overlay.enabled = false;
        step++;

        PlayEffectStep(step);
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        var crabSlot = SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab);
        var crabSkinData = crabSlot.GetSkinData("EASTER2018");

        crabSkinSprite.SetSprite(crabSkinData.upgradeThumbnail);
        crabSkinNameText.SetText(Language.Get(crabSkinData.nameKey, "SpecialCreatures"));

        overlay.enabled = false;

        // Each play restarts from step 1, so the reward can be shown again after it closes.
        step = 1;
        PlayEffectStep(step);
    }

    /// <summary>
    /// Each case plays only its own tweens; the shared callback at the end turns the overlay back
    /// on. Steps above 5 match no case and only turn the overlay back on.
    /// </summary>
    void PlayEffectStep(int step)
    {
        var sequence = DOTween.Sequence();
        switch (step)
        {
            case 1:
                // Step 1 zeroes both containers so later steps can scale them in from nothing.
                currencyGlowEffectContainer.localScale = Vector3.zero;
                currencyIconContainer.localScale = Vector3.zero;

                crabGlowEffectContainer.localScale = Vector3.zero;
                crabIconContainer.localScale = Vector3.zero;

                currencyContainerTransform.gameObject.SetActiveWithCheck(true);
                crabContainerTransform.gameObject.SetActiveWithCheck(true);

                pearlIconObject.SetActiveWithCheck(true);
                gemIconObject.SetActiveWithCheck(false);
                genePointIconObject.SetActiveWithCheck(false);
                currencyAmountText.SetText(string.Format(AMOUNT_FORMAT, gemAmount.ToString()));

                sequence.
                    Append(currencyGlowEffectContainer.DOScale(1f, 0.3f)).
                    Join(currencyIconContainer.DOScale(1f, 0.3f)).
                    AppendInterval(1f);

                gameObject.SetActive(true);
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT);
                break;
            case 2:
                // The second count is an integer division: 25 gems gives 2.
                MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(gemAmount, gemAmount / 10, currencyIconContainer.position, -40f);

                sequence.
                    Append(currencyGlowEffectContainer.DOScale(0f, 0.3f)).
                    Join(currencyIconContainer.DOScale(0f, 0.3f)).
                    AppendCallback(() =>
                    {
                        pearlIconObject.SetActiveWithCheck(false);
                        gemIconObject.SetActiveWithCheck(true);
                        genePointIconObject.SetActiveWithCheck(false);
                        currencyAmountText.SetText(string.Format(AMOUNT_FORMAT, crystalAmount.ToString()));
                    }).
                    Append(currencyGlowEffectContainer.DOScale(1f, 0.3f)).
                    Join(currencyIconContainer.DOScale(1f, 0.3f));
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT);
                break;
            case 3:
                // A copy of the array is passed, so the receiver gets its own list.
                MonoSingleton<UIManager>.Instance.ShowCrystalExplosionEffect(new List<CrystalData>(crystalDataList), currencyIconContainer.position, -40f);

                sequence.
                    Append(currencyGlowEffectContainer.DOScale(0f, 0.3f)).
                    Join(currencyIconContainer.DOScale(0f, 0.3f)).
                    AppendCallback(() =>
                    {
                        pearlIconObject.SetActiveWithCheck(false);
                        gemIconObject.SetActiveWithCheck(false);
                        genePointIconObject.SetActiveWithCheck(true);
                        currencyAmountText.SetText(string.Format(AMOUNT_FORMAT, skillPointAmount.ToString()));
                    }).
                    Append(currencyGlowEffectContainer.DOScale(1f, 0.3f)).
                    Join(currencyIconContainer.DOScale(1f, 0.3f));
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT);
                break;
            case 4:
                MonoSingleton<UIManager>.Instance.ShowSkillPointExplosionEffect(skillPointAmount, currencyIconContainer.position, -40f);

                // The currency container shrinks away before the crab skin container grows in its
                // place.
                sequence.
                    Append(currencyGlowEffectContainer.DOScale(0f, 0.3f)).
                    Join(currencyIconContainer.DOScale(0f, 0.3f)).
                    Append(crabGlowEffectContainer.DOScale(1f, 0.3f)).
                    Join(crabIconContainer.DOScale(1f, 0.3f));
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT);
                break;
            case 5:
                sequence.
                Append(crabGlowEffectContainer.DOScale(0f, 0.3f)).
                Join(crabIconContainer.DOScale(0f, 0.3f)).
                OnComplete(() =>
                {
                    gameObject.SetActive(false);
                });
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT);
                break;
        }
        sequence.
            AppendCallback(() =>
            {
                overlay.enabled = true;
            });
    }
}
