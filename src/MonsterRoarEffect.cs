using UnityEngine;
using DG.Tweening;

/// <summary>
/// Expanding ring that hits each creature it reaches. It scales from 0 to 20 over 1 s, then
/// deactivates and raises completion.
/// </summary>
public class MonsterRoarEffect : VisualEffect
{
    public Transform thisTransform;
    public CircleCollider2D circleCollider;

    public float ringInnerRadius = 0.8f;
    public float minimumRadius = 100f;

    protected float previousFrameRadius;

    #region Public APIs

    public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        thisTransform.localScale = Vector3.zero;
        thisTransform.DOScale(Vector3.one * 20, 1f).SetEase(Ease.OutCubic)
            .OnComplete(delegate
                {
                    gameObject.SetActive(false);

                    InvokeCompleteEvent();
                });

        // The tween is built before the object is activated.
        gameObject.SetActive(true);
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        CollisionDetected(coll);
    }

    void LateUpdate()
    {
        // Inner ring radius for this frame, read by triggers on the next physics step. The x scale
        // stands for all axes since the scale tween is uniform. Radius 10, scale 5 and ring 0.8
        // give 40.
        previousFrameRadius = circleCollider.radius * thisTransform.localScale.x * ringInnerRadius;
    }

    #endregion

    #region Internal methods

    protected virtual void CollisionDetected(Collider2D coll)
    {
        if(coll.CompareTag("Creature"))
        {
            var creature = coll.gameObject.GetComponent<Creature>();
            if (creature != null)
            {
                var lookingDistance = previousFrameRadius;
                var creaturePositionDiff = thisTransform.position - creature.Transform.position;
                // Squared 3D distance, so a z offset between wave and creature counts too.
                var creaturePositionSqrMagnitude = creaturePositionDiff.sqrMagnitude;
                bool isWithinWave = false;

                // We check again here to prevent weird looking collision, because whatever gets triggered in Trigger Enter, the creature's position after that frame will always move out of the wave.
                // By doing this 2 distance check, effectivly it will always triggered collision in the edge of the wave.

                // If creature's position within the edge of the wave
                if (creaturePositionSqrMagnitude > lookingDistance * lookingDistance)
                {
                        isWithinWave = true;
                }
                // If creature's position inside the wave
                else if (creaturePositionSqrMagnitude < minimumRadius * minimumRadius)
                {
                        isWithinWave = true;
                }

                // Creatures between minimumRadius and the last recorded inner radius are not hit.
                if(isWithinWave)
                    HitCreature(creature);
            }
        }
    }

    protected virtual void HitCreature(Creature creature)
    {
        // Kill it.
        creature.Die();

        // Cool visual effect
        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Death, creature.Transform.position,
            Quaternion.LookRotation(creature.Transform.position - MonoSingleton<GameManager>.Instance.bossSpawnPosition.position, Vector3.back));   
        
        // Any creature type not matched below gets the auto stain at full scale.
        EffectsManager.Effects bloodstain = EffectsManager.Effects.AutoCreature_BloodStain;
        Vector3 bloodstainScale = Vector3.one;
        if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
        {
            bloodstain = EffectsManager.Effects.AutoCreature_BloodStain;
            bloodstainScale = Vector3.one * Random.Range(0.6f, 0.8f);
        }
        else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature)
        {
            bloodstain = EffectsManager.Effects.Creature_BloodStain;
            bloodstainScale = Vector3.one * Random.Range(0.3f, 0.5f);
        }
        else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.CustomCreature)
        {
            bloodstain = EffectsManager.Effects.AutoCreature_BloodStain;
            bloodstainScale = Vector3.one * Random.Range(0.8f, 1f);
        }

        MonoSingleton<EffectsManager>.Instance.PlayEffect(bloodstain, creature.Transform.position, Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward), bloodstainScale);

        // The death sound plays only for non-clone creatures.
        if (!creature.isClone)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CRAB_DEATH);
        }
    }

    #endregion
}
