using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Reveals a monthly skill. A sealed item flies onto the icon, shakes and bursts, then the glow,
/// icon and texts appear. A tap sends the icon back to the item position.
/// </summary>
public class NewBingoItemEffect : VisualEffect
{
    /// <summary>
    /// Equals 1 / 0.59, the scale the seal grows to in PlayEffect, so the seal and the icon end up
    /// the same size.
    /// </summary>
    private const float BIG_SCALE = 1.6949f;
    
    public tk2dBaseSprite overlaySprite;
    
    [SerializeField]
    private tk2dUIItem overlay;

    [SerializeField]
    private tk2dBaseSprite skillIconSprite;

    [SerializeField]
    private tk2dTextMesh skillDescriptionText;

    [SerializeField]
    private tk2dTextMesh skillTitleText;

    [SerializeField]
    private tk2dBaseSprite sealedItem;

    [SerializeField]
    private ParticleSystem burstEffect;

    [SerializeField]
    private ParticleSystem glowEffect;

    [SerializeField]
    private RotatingGlowEffect rotatingGlow;

    [Space(5f)]
    [Header("GlowSpritesData")]
    [SerializeField]
    private tk2dSpriteData purpleGlowData;

    [SerializeField]
    private tk2dSpriteData greenGlowData;

    [SerializeField]
    private tk2dSpriteData redGlowData;

    [SerializeField]
    private tk2dSpriteData goldGlowData;

    [SerializeField]
    private tk2dSpriteData blueGlowData;

    [SerializeField]
    private tk2dSpriteData legendaryGlowData;

    private MonthlySkillManager.MonthlySkill monthlySkill;

    private Vector3 itemPosition;
    private Vector3 sealStart;
    private Vector3 sealEnd;

    private bool hasFadeOut = false;

    public tk2dUIItem Overlay
    {
        get { return overlay; }
    }
    
    private void Awake()
    {
        overlay.OnClick += OverlayClickHandler;
    }

    private void OverlayClickHandler()
    {
        StopEffect();
    }

    /// <summary>
    /// Call before PlayEffect. start is the seal's world start point. fadeout makes StopEffect
    /// clear the overlay and fade the icon after it lands.
    /// </summary>
    public void SetBingoItem(MonthlySkillManager.MonthlySkill monthlySkill,
                             Vector3                          itemPosition,
                             Vector3                          start,
                             bool                             fadeout = false)
    {
        this.monthlySkill  = monthlySkill;
        this.itemPosition  = itemPosition;
        sealStart          = start;
        hasFadeOut         = fadeout;
        rotatingGlow.SetGlowSprites(GetGlowSpriteData(monthlySkill.ColorType));
    }

    private tk2dSpriteData GetGlowSpriteData(MonthlySkillSettings.ColorType colorType)
    {
        switch (colorType)
        {
            case MonthlySkillSettings.ColorType.Purple:
                return purpleGlowData;
            case MonthlySkillSettings.ColorType.Green:
                return greenGlowData;
            case MonthlySkillSettings.ColorType.Red:
                return redGlowData;
            case MonthlySkillSettings.ColorType.Gold:
                return goldGlowData;
            case MonthlySkillSettings.ColorType.Blue:
                return blueGlowData;
            case MonthlySkillSettings.ColorType.Legendary:
                return legendaryGlowData;
            // Unlisted colors fall back to the purple glow.
            default:
                return purpleGlowData;
        }
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
        
        overlaySprite.SetAlpha(.5f);
        // Taps are ignored until the last text has faded in. After that a tap runs StopEffect.
        overlay.enabled = false;
        
        UIManager.Instance.IsBackButtonEnabled = false;
        
        rotatingGlow.ResetEffects();
        
        skillIconSprite.SetAlpha(0f);
        skillTitleText.SetAlpha(0f);
        skillDescriptionText.SetAlpha(0f);

        // Resets the seal, which the previous run left invisible and enlarged at the icon.
        sealedItem.transform.position = sealStart;
        sealedItem.SetAlpha(1f);
        sealedItem.scale              = Vector3.one;
        
        skillIconSprite.SetSprite(monthlySkill.Icon);
        skillTitleText.SetText(monthlySkill.Name);
        skillDescriptionText.SetText(monthlySkill.Description);

        skillIconSprite.transform.localPosition = new Vector3(0f, 0f, -.1f);
        skillIconSprite.scale                   = Vector3.one * BIG_SCALE;

        // Matches the icon's world x and y. z is raised by 0.1, cancelling the icon's -0.1 local
        // offset.
        sealEnd = skillIconSprite.transform.position;
        sealEnd.z -= skillIconSprite.transform.localPosition.z;

        // 1 / 0.59 is about 1.695, BIG_SCALE. The seal later shrinks to 0.9 of this, about 1.53,
        // just before it breaks.
        var scale = Vector3.one / 0.59f;
        DOTween.Sequence()
               .Append(sealedItem.transform.DOMove(sealEnd, 0.3f))
               .AppendInterval(0.2f)
               // Move sealed item to front of icon.
               .Join(sealedItem.transform.DOScale(scale, 0.3f))
               .Append(sealedItem.transform.DOShakePosition(1f, new Vector3(25, 25f), 30))
               // Shake sealed item.
               .Append(sealedItem.transform.DOScale(scale * 0.9f, 1f))
               // Scale sealed item before breaking.
               .AppendCallback(() =>
                               {
                                   burstEffect.Play();
                                   AudioManager.Instance.PlaySoundEffect(Audio.RUNE_BREAK);
                               })
               // Trigger burst effect.
               .AppendInterval(0.1f)
               // Wait for burst effect to finish a little bit.
               .AppendCallback(() => { sealedItem.SetAlpha(0f);})
               .Join(DOTween.To(rotatingGlow.GetGlowSpritesAlpha, rotatingGlow.SetGlowSpritesAlpha, 1f, 0.1f))
               // Hide sealed item and show glow effects.
               .Append(skillIconSprite.DOToAlpha(1f, 0.3f))
               // Show icon.
               .AppendInterval(0.1f)
               // Wait for icon to finish adding alpha
               .Append(skillTitleText.DOToAlpha(1f, 0.1f))
               .Append(skillDescriptionText.DOToAlpha(1f, 0.1f))
               // Show Texts
               .AppendCallback(()=> { overlay.enabled = true;});

        gameObject.SetActiveWithCheck(true);
        
        AudioManager.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT);
    }

    public override void StopEffect()
    {
        base.StopEffect();
        
        overlay.enabled = false;
        
        // Keeps the icon's current z so the flight back changes only x and y.
        Vector3 target = new Vector3(itemPosition.x, itemPosition.y, skillIconSprite.transform.position.z);
        Sequence sequence = DOTween.Sequence()
                                   .Append(DOTween.To(rotatingGlow.GetGlowSpritesAlpha, rotatingGlow.SetGlowSpritesAlpha,
                                                      0f, 0.2f))
                                   // Hide glow effect.
                                   .Append(skillTitleText.DOToAlpha(0f, 0.3f))
                                   .Join(skillDescriptionText.DOToAlpha(0f, 0.3f))
                                   // Hide texts.
                                   .Append(skillIconSprite.transform.DOMove(target, 0.5f))
                                   .Join(skillIconSprite.DOToScale(Vector3.one, 0.5f)); // Hide icon.
        // Without fadeout the icon stays visible at the item position and the overlay keeps its
        // 0.5 alpha.
        if (hasFadeOut)
        {
            sequence.AppendCallback(() => { overlaySprite.SetAlpha(0f);})
                    .AppendInterval(.5f)
                    .Append(skillIconSprite.DOToAlpha(0f, .3f));
        }
        
        // Completion is reported before the object deactivates itself.
        sequence.AppendCallback(() =>
                                {
                                    UIManager.Instance.IsBackButtonEnabled = true;
                                    InvokeCompleteEvent();
                                    gameObject.SetActiveWithCheck(false);
                                });
    }
}
