using System;
using UnityEngine;

public class EvolveShineEffect : MonoBehaviour
{
    public tk2dSpriteAnimator animator;

    public event Action OnAnimationEventTriggered;

    void Start()
    {
        // Plain assignment replaces any other handlers already on the animator.
        animator.AnimationCompleted = AnimatorAnimationCompletedHandler;
        animator.AnimationEventTriggered = AnimatorAnimationEventTriggeredHandler;
    }

    void OnEnable()
    {
        // Completion hides the object, so each new enable plays the clip again.
        animator.Play();
    }

    void AnimatorAnimationCompletedHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        gameObject.SetActive(false);
    }

    void AnimatorAnimationEventTriggeredHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
    {
        // Every animation event is passed on, whatever its frame number.
        if (OnAnimationEventTriggered != null)
        {
            OnAnimationEventTriggered();
        }
    }
}
