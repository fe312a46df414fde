using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TongueColliderDetection : MonoBehaviour
{
    private Transform thisTransform;
    private readonly List<Creature> stuckCreatures = new List<Creature>();

    private void Start() {
        thisTransform = transform;
    }

    private void OnTriggerEnter2D(Collider2D col) {
        if (col.CompareTag("Creature")) {
            Creature creature = col.GetComponent<Creature>();

            //If the creature exists and is in attack mode, attach it to the tongue
            if (creature != null && creature.AttackedByMonster()) {
                creature.ChangeParent(thisTransform);
                // Adds a random offset of up to 0.3 either way to local x over 0.1 seconds,
                // spreading caught creatures along the tongue.
                creature.Transform.DOLocalMoveX(Random.Range(-0.3f, 0.3f), 0.1f).SetRelative();

                stuckCreatures.Add(creature);
            }
        }
    }

    public void ClearCreaturesOnTongue() {
        foreach (Creature creature in stuckCreatures) {
            //Only collide with the monster if the creature is not already pending death to prevent multiple drops
            if (creature.currentState != Creature.State.Dead) {
                creature.CollideWithMonster(MonsterSystem.Instance.ActiveMonster);
            }

            // Every creature is unparented, dead ones included, before the list is emptied.
            creature.ResetParent();
        }

        stuckCreatures.Clear();
    }
}
