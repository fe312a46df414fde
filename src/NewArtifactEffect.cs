using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen reveal of a newly bought artifact. Enabling the object plays the intro. Tapping the
/// overlay flies the icon into its slot in the upgrade list and then disables the object.
/// </summary>
public class NewArtifactEffect : MonoBehaviour
{
    public tk2dUIItem overlay;

    // Glow
    public tk2dBaseSprite[] glowSprites;
    public Transform glowEffectContainer;

    // Frame 
    public tk2dBaseSprite frameSprite;
    
    // Icons
    public tk2dBaseSprite iconSprite;
    public Transform iconContainer;
    public Transform iconInnerContainer;

    // Name 
    public tk2dBaseSprite nameFrameSprite;
    public tk2dTextMesh nameText;

    // List
    public ArtifactUpgradeList artifactUpgradeList;

    private Artifact assignedArtifact;

    private void Awake()
    {
        overlay.OnClick += OverlayClickHandler;
        
        // Relative, incremental loops add another -30 degrees each second, so the glow keeps
        // turning instead of snapping back to its start.
        glowEffectContainer.DORotate(Vector3.forward * -30, 1f).SetRelative().SetLoops(-1, LoopType.Incremental);
    }

    private void OverlayClickHandler()
    {
        DeactiveEffect();
    }

    public void AssignArtifact(Artifact artifact)
    {
        assignedArtifact = artifact;
        
        iconSprite.SetSprite(artifact.Icon);

        ArtifactSetData.ArtifactFamily artifactFamily = artifact.parentSet.data.family;

        foreach (tk2dBaseSprite glowSprite in glowSprites)
        {
            glowSprite.SetSprite(SpriteSettingManager.Instance.GetArtifactGlowSprite(artifactFamily));
        }

        frameSprite.SetSprite(SpriteSettingManager.Instance.GetArtifactItemBackgroundSprite(artifactFamily));
        nameFrameSprite.SetSprite(SpriteSettingManager.Instance.GetArtifactNameFrameSprite(artifactFamily));

        nameText.SetText(artifact.Name);
    }

    private void OnEnable()
    {
        ActivateEffect();
    }

    private void ActivateEffect()
    {
        // The overlay stays disabled until the intro ends, so a tap cannot start the outro partway
        // through. The back button stays blocked until the outro's last callback.
        overlay.enabled = false;
        
        UIManager.Instance.IsBackButtonEnabled = false;

        foreach (tk2dBaseSprite glowSprite in glowSprites)
        {
            glowSprite.SetAlpha(0f);
        }

        // These resets undo the state the previous outro left behind: the icon moved to a list
        // slot and scaled, and the inner container scaled to zero.
        iconContainer.localScale = Vector3.zero;
        iconSprite.transform.localPosition = new Vector3(0f, 0f, iconSprite.transform.localPosition.z);
        iconSprite.transform.localScale = Vector3.one * 1f;
        iconInnerContainer.transform.localScale = Vector3.one * 1f;

        Sequence activeEffectSequence = DOTween.Sequence();

        // Show icon container
        activeEffectSequence.Append(iconContainer.DOScale(Vector3.one, .2f));

        // Show glow
        activeEffectSequence.Append(DOTween.To(GetGlowSpritesAlpha, SetGlowSpritesAlpha, 1f, .2f));

        // Show overlay
        activeEffectSequence.AppendCallback(() => { overlay.enabled = true;});
        
        AudioManager.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT);
    }

    private void DeactiveEffect()
    {
        overlay.enabled = false;

        Sequence deactiveEffectSequence = DOTween.Sequence();

        // Hide icon container
        deactiveEffectSequence.Append(iconInnerContainer.transform.DOScale(Vector3.zero, .1f));

        deactiveEffectSequence.Insert(0f, DOTween.To(GetGlowSpritesAlpha, SetGlowSpritesAlpha, 0f, .1f));

        deactiveEffectSequence.Insert(0f, iconSprite.transform.DOScale(Vector3.one * 5f, .2f));
        deactiveEffectSequence.Insert(0f, iconSprite.DOToAlpha(0f, .2f));

        // Assigned by the first callback and read by the last one, so those two callbacks must
        // keep this order.
        ArtifactItem artifactItem = null;
        deactiveEffectSequence.AppendCallback(() =>
        {
                                                  // This runs only once the icon has faded out, so the
                                                  // list scrolls while the icon is hidden. The icon is
                                                  // then placed at the thumbnail's world x and y,
                                                  // keeping its own z.
                                                  artifactItem =
                                                      artifactUpgradeList.ScrollToArtifact(assignedArtifact);
                                                  // The real thumbnail is hidden while the flying icon
                                                  // stands in for it. The final callback shows it
                                                  // again.
                                                  artifactItem.thumbnailIcon.gameObject.SetActive(false);
                                                  iconSprite.transform.SetPositionX(
                                                      artifactItem.thumbnailIcon.transform.position.x);
                                                  iconSprite.transform.SetPositionY(
                                                      artifactItem.thumbnailIcon.transform.position.y);
                                              });
        deactiveEffectSequence.Append(iconSprite.DOToAlpha(1f, .2f));
        // Time 0.2 is where the first block ends, so the shrink to 0.7 runs alongside the fade
        // back in.
        deactiveEffectSequence.Insert(.2f, iconSprite.transform.DOScale(Vector3.one * .7f, .2f));
        deactiveEffectSequence.Append(iconSprite.transform.DOShakePosition(.4f, new Vector3(10f, 10f),
                                                                            10));
        deactiveEffectSequence.AppendInterval(.5f);
        // Set completion is checked when the tap happens, not when the callback fires.
        if (assignedArtifact.parentSet.IsSetComplete)
        {
            deactiveEffectSequence.AppendCallback(() =>
                                                  {
                                                      EffectsManager.Instance.PlayEffect(
                                                          EffectsManager.Effects.ArtifactSet_Complete);
                                                  });
        }
        deactiveEffectSequence.AppendCallback(() =>
                                              {
                                                  artifactItem.thumbnailIcon.gameObject.SetActive(true);
                                                  gameObject.SetActive(false);
                                                  UIManager.Instance.IsBackButtonEnabled = true;
                                              });
        
        AudioManager.Instance.PlaySoundEffect(Audio.ARTIFACT_OBTAINED);
    }

    public void SetGlowSpritesAlpha(float alpha)
    {
        foreach (tk2dBaseSprite glowSprite in glowSprites)
        {
            glowSprite.SetAlpha(alpha);
        }
    }

    public float GetGlowSpritesAlpha()
    {
        // With an empty array this reads as 0. The first sprite stands for all of them because
        // they are always set together.
        return glowSprites.Length > 0 ? glowSprites[0].color.a : 0;
    }
}
