using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Builds the mount from the player's chosen parts. The right claw and leg mirror the left ones
/// across local x, and the claws then take turns animating in an endless loop.
/// </summary>
public class KingMountKingCrab : MonoBehaviour
{
    public tk2dBaseSprite bodySprite;
    public tk2dSpriteAnimator leftClawAnimator;
    public tk2dSpriteAnimator rightClawAnimator;
    public tk2dBaseSprite leftLegSprite;
    public tk2dBaseSprite rightLegSprite;
    public Transform[] clawTransforms;
    public Transform[] legTransforms;
    public float legsAnimationTime = 0.1f;

    bool isAnimating;
    CustomCreatureManager.CustomCrabPoint customCrabPoint;
    Sequence crabClawSequence;
    float overridedFPS = 5;

    public void Init()
    {
        MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureUpdated += PlayerCustomCreatureUpdateHandler;
        customCrabPoint = MonoSingleton<CustomCreatureManager>.Instance.GetCustomCrabPoint;
        PlayerCustomCreatureUpdateHandler();
    }

    void PlayerCustomCreatureUpdateHandler()
    {
        AssembleCustomCreature(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData);
    }

    public void AssembleCustomCreature(CustomCreatureData customCreatureData)
    {
        if (customCreatureData == null)
            return;
        // This kills the running loop and clears isAnimating, so the check at the end always
        // rebuilds the sequence from the new clips.
        DisableAnimation();

        // Any family not listed below keeps these amethyst positions.
        Vector3 clawPosition = customCrabPoint.amethystClawsPosition;
        Vector3 legPosition = customCrabPoint.amethystLegsPosition;

        switch (customCreatureData.bodyPartSettings.family)
        {
            case Creature.Family.Krill:
                clawPosition = customCrabPoint.amethystClawsPosition;
                legPosition = customCrabPoint.amethystLegsPosition;
                break;

            case Creature.Family.Crab:
                clawPosition = customCrabPoint.emeraldClawsPosition;
                legPosition = customCrabPoint.emeraldLegsPosition;
                break;

            case Creature.Family.Lobster:
                clawPosition = customCrabPoint.garnetClawsPosition;
                legPosition = customCrabPoint.garnetLegsPosition;
                break;
        }

        clawTransforms[0].localPosition = clawPosition;
        // The right claw's x is negated, so (12, 3, 0) on the left becomes (-12, 3, 0) on the
        // right.
        clawTransforms[1].localPosition = new Vector3(-clawPosition.x, clawPosition.y, clawPosition.z);
        legTransforms[0].transform.localPosition = legPosition;
        legTransforms[1].transform.localPosition = new Vector3(-legPosition.x, legPosition.y, legPosition.z);

        bodySprite.SetSprite(customCreatureData.bodyPartSettings.sprite);
        leftLegSprite.SetSprite(customCreatureData.legsPartSettings.sprite);
        rightLegSprite.SetSprite(customCreatureData.legsPartSettings.sprite);

        // Play sets CurrentClip, and CrabClawSequence reads it to size its waits. These calls must
        // stay before EnableAnimation.
        leftClawAnimator.Play(customCreatureData.leftClawPartSettings.animationClip);
        rightClawAnimator.Play(customCreatureData.rightClawPartSettings.animationClip);

        if (!isAnimating)
        {
            EnableAnimation();
        }
    }

    public void EnableAnimation()
    {
        isAnimating = true;
        crabClawSequence = CrabClawSequence();
    }

    public void DisableAnimation()
    {
        isAnimating = false;
        crabClawSequence.Kill();
        if (leftClawAnimator != null)
        {
            leftClawAnimator.StopAndResetFrame();
        }
        if (rightClawAnimator != null)
        {
            rightClawAnimator.StopAndResetFrame();
        }
    }

    Sequence CrabClawSequence()
    {
        float delayTime = .5f;
        Sequence seq = DOTween.Sequence();

        // The clip lengths are read once, when the sequence is built. A clip change needs a
        // rebuild, or the waits keep the old lengths.
        return seq
            .AppendCallback(() => PlayLeftClawAnim())
            .AppendInterval(GetClipTime(leftClawAnimator.CurrentClip))
            .AppendCallback(() => leftClawAnimator.StopAndResetFrame())
            .AppendInterval(delayTime)
            .AppendCallback(() => PlayRightClawAnim())
            .AppendInterval(GetClipTime(rightClawAnimator.CurrentClip))
            .AppendCallback(() => rightClawAnimator.StopAndResetFrame())
            .AppendInterval(delayTime)
            .SetLoops(-1);
    }

    float GetClipTime(tk2dSpriteAnimationClip clip)
    {
        // Duration at the forced playback rate: a 10-frame clip at 5 fps waits 2 seconds.
        return clip.frames.Length / overridedFPS;
    }

    void PlayLeftClawAnim()
    {
        if (leftClawAnimator != null)
        {
            leftClawAnimator.Play(leftClawAnimator.CurrentClip, 0, overridedFPS);
        }
    }

    void PlayRightClawAnim()
    {
        if (rightClawAnimator != null)
        {
            rightClawAnimator.Play(rightClawAnimator.CurrentClip, 0, overridedFPS);
        }
    }
}
