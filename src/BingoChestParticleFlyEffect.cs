/*
 * Moves a particle effect from a start point to a target. Emission stops when it arrives, and the
 * remaining particles get time to die out before the object hides and the complete event fires.
 * SetParams must come before PlayEffect to place it.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class BingoChestParticleFlyEffect : VisualEffect
{
    
    [SerializeField] private Transform glowEffectContainer;
    [SerializeField] private ParticleSystem[] particleSysArr;
    private Vector3 target;
    private float delay = 1;
    /// <summary>
    /// Fixed travel time in seconds for the move to the target.
    /// </summary>
    private float movementDuration = 1; 


    private void Awake()
    {
    }
    /// <summary>
    /// Sets the start position right away and stores the target for the next PlayEffect.
    /// </summary>
    public void SetParams(Vector3 target, Vector3 fromPos, float delay = 0)
    {
        this.transform.position = fromPos; 
        this.target = target;
        this.delay = delay; 
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        // The trigger event fires at once, before any movement.
        base.InvokeTriggerEvent(); 
        this.gameObject.SetActiveWithCheck(true);

        var sequence = DOTween.Sequence();
        sequence.SetDelay(delay);

        // The move takes 1s, eased to start and end slowly.
        sequence.Append(this.transform.DOMove(target, movementDuration).SetEase(Ease.InOutCubic));
        sequence.AppendCallback(() =>
        {
            StopEmittingParticleEffect();
        });
        // The 2s wait lets particles already emitted fade out, so the object hides 3s after the
        // move starts.
        sequence.AppendInterval(2);
        sequence.OnComplete(() =>
        {
            this.gameObject.SetActive(false);
            base.InvokeCompleteEvent();
        }); 
    }

    private void StopEmittingParticleEffect()
    {
        if (particleSysArr.Length > 0)
        {
            for (int i = 0; i < particleSysArr.Length; ++i)
            {
                // Stops emission on each system and its children, while particles already alive
                // finish their lifetime.
                particleSysArr[i].Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
        }
    }
}
