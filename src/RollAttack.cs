using UnityEngine;
using DG.Tweening;

/// <summary>
/// Egg rolling down the screen that kills creatures it touches. It returns to the pool through Die
/// when its tween ends, or when coop mode starts or a coop monster revives.
/// </summary>
public class RollAttack : LaunchAttack
{

    public tk2dSprite sprite;

    [Header("Variables")]
    [Space(10f)]
    [Range(0f, 100f)]
    [Tooltip("Deviation in percentage")]
    public float deviation;

    private bool hasAddedDelegate;

    private Sequence rollSequence;

    private void OnEnable()
    {
        // The flag prevents subscribing twice across enable cycles.
        if (!hasAddedDelegate)
        {
            MonoSingleton<CoopGameManager>.Instance.OnEnterCoopMode += KillAllObject;
            MonoSingleton<CoopGameManager>.Instance.OnCoopMonsterRevive += KillAllObject;
            hasAddedDelegate = true;
        }
    }

    private void OnDisable()
    {
        if (hasAddedDelegate)
        {
            MonoSingleton<CoopGameManager>.Instance.OnEnterCoopMode -= KillAllObject;
            MonoSingleton<CoopGameManager>.Instance.OnCoopMonsterRevive -= KillAllObject;
            hasAddedDelegate = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // layerMask is compared with the collider's tag, not with a physics layer.
        if (collision.CompareTag(layerMask))
        {
            Creature creature = collision.GetComponent<Creature>();
            if (creature != null)
            {
                // When this returns false the creature survives and no effects play.
                if (!creature.AttackedByMonster())
                {
                    return;
                }

                creature.Die();
                MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Death,
                                                                  creature.Transform.position,
                                                                  Quaternion.LookRotation(creature.Transform.position - transform.position,
                                                                                          Vector3.back));
                //根據不同種類的龍蝦播放不同的濺血顏色
                EffectsManager.Effects effect = EffectsManager.Effects.AutoCreature_BloodStain;
                Vector3 bloodsplashScale = Vector3.one;

                if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
                {
                    effect = EffectsManager.Effects.AutoCreature_BloodStain;
                    bloodsplashScale = Vector3.one * UnityEngine.Random.Range(0.6f, 0.8f);
                }
                else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature)
                {
                    effect = EffectsManager.Effects.Creature_BloodStain;
                    bloodsplashScale = Vector3.one * UnityEngine.Random.Range(0.3f, 0.5f);
                }
                else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.CustomCreature)
                {
                    effect = EffectsManager.Effects.AutoCreature_BloodStain;
                    bloodsplashScale = Vector3.one * UnityEngine.Random.Range(0.8f, 1f);
                }

                MonoSingleton<EffectsManager>.Instance.PlayEffect(effect,
                                                                  creature.Transform.position,
                                                                  Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f),
                                                                  Vector3.forward),
                                                                  bloodsplashScale);

                if (!creature.isClone)
                {
                    MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CRAB_DEATH);
                }
            }
        }
    }

    protected override void LaunchBehaviorCurve(Vector3 targetPos, float thresholdY = 976)
    {

        rollSequence = DOTween.Sequence();
        //滾動動畫開始

        rollSequence.OnUpdate(() => { OnAfterMouth(thresholdY); });

        rollSequence.Append(DoBehaviourTween(targetPos));

        // Unlike the base class, completion deactivates the egg for the pool. Die's Reset restores
        // the tongue layer.
        rollSequence.OnComplete(() => { Die(); });
    }

    float totalDuration = 0;

    /// <summary>
    /// Generate the randomized duration for this egg.
    /// </summary>
    public float InitDuration() {
        // InitDuration must be called before Launch. Duration ignores distance. For example, speed
        // 1000 with deviation 20 gives a scaler of 1 to 1.2 and a duration of 0.1 s down to about
        // 0.083 s.
        float speedScaler = 1f;

        if (deviation > 0) {
            speedScaler += UnityEngine.Random.Range(0, deviation) / 100f;
        }

        totalDuration = 100 / (speed * speedScaler);

        return totalDuration;
    }

    protected override Sequence DoBehaviourTween(Vector3 targetPos)
    {
        Sequence sq = DOTween.Sequence();

        if (totalDuration == 0) {
            // The warning is editor-only; the launch still proceeds.
            DebugEx.EditorLogWarning("Duration is 0, InitDuration is likely not called.");
        }

        // Append returns the sequence, so the ease applies to the sequence, not to the move tween
        // itself.
        sq.Append(transform.DOMove(targetPos, totalDuration)).SetEase(Ease.OutSine);

        return sq;
    }

    protected override void OnAfterMouth(float y)
    {
        // Eggs switch to the Creatures layer, not Effects, once they pass the threshold.
        if (imageRenderer.sortingLayerName != creatureLayer)
        {
            if (transform.position.y < y)
            {
                SwitchLayer(creatureLayer);
            }
        }
    }

    protected override void Reset() {
        base.Reset();
    }

    private void KillAllObject()
    {
        Die();
    }

    protected override void Die()
    {
        // The OnDisable triggered by base.Die unsubscribes again and clears the flag. Removing a
        // handler that is not present has no effect.
        if (hasAddedDelegate)
        {
            MonoSingleton<CoopGameManager>.Instance.OnEnterCoopMode -= KillAllObject;
            MonoSingleton<CoopGameManager>.Instance.OnCoopMonsterRevive -= KillAllObject;
        }

        base.Die();
    }

    public bool FlipX
    {
        set
        {
            if (sprite.FlipX != value)
            {
                sprite.FlipX = value;
            }
        }
    }
}
