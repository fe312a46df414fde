using UnityEngine;

public class NinjaCrabEffect : VisualEffect {

    public Animator animator;

    public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler) {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        animator.Play("NinjaCrab");
    }

    /// <summary>
    /// Kills whichever monster is active at the moment of the call, not at PlayEffect.
    /// </summary>
    public void KillMonster() {
        MonsterSystem.Instance.ActiveMonster.Kill();
    }
}
