using DG.Tweening;
using UnityEngine;


/// <summary>
/// Expanding trigger that scales from 0 to 1 over 0.4 s. Each creature it touches is either killed
/// or pushed away, depending on its hit result.
/// </summary>
public class MonsterDeathExplosion : MonoBehaviour
{
    public AnimationCurve explosionTweenEasing;
    public float bossExplodeForce = 100f;

    private Transform thisTransform;

    private void Awake() {
        thisTransform = transform;
        // Starts hidden. Activating it later runs StartExplosion through OnEnable.
        gameObject.SetActive(false);
    }

    private void OnEnable() {
        StartExplosion();
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        CollisionDetected(coll);
    }

    private void CollisionDetected(Collider2D coll) {
        if (coll.CompareTag("Creature"))
        {
            Creature creature = coll.gameObject.GetComponent<Creature>();

            // A pushed creature has movement disabled until its push ends, so it is not processed
            // again by the same explosion.
            if (creature != null && creature.IsMovementEnabled) {
                // The result is read once and captured, so the completion callback sees the same
                // outcome.
                Creature.HitResult hitResult = creature.CheckHitResult();

                if (hitResult != Creature.HitResult.Hit)
                {
                    //Creature 撤離動畫
                    Vector3 creaturePos = creature.transform.position;

                    //計算撒離方向的向量
                    Vector3 dir = creaturePos - thisTransform.position;

                    // bossExplodeForce is the push distance in world units. For example, 100 moves
                    // the creature 100 units over 0.5 s.
                    float exitDelayTime = bossExplodeForce;

                    creature.DisableMovement();

                    //根據原方向以及計算過的方向向量與延遲時間撒離
                    creature.transform
                        .DOMove(creaturePos + dir.normalized * exitDelayTime, 0.5f)
                        .SetEase(Ease.OutExpo)
                        .OnComplete(() => {
                            // Movement returns only when the push has finished.
                            creature.EnableMovement();
                            if (hitResult == Creature.HitResult.Dodged || hitResult == Creature.HitResult.Invincible)
                            {
                                //如果技能順利觸發，飛鏢mini我方龍蝦
                                if (!creature.isClone && creature.OriginCreatureSlot.CreatureFamily == Creature.Family.Lobster)
                                {
                                    // The special bullet fires from where the creature landed, and
                                    // only for a non-clone Lobster with a positive stat.
                                    if(MonoSingleton<GlobalStatSystem>.Instance.GarnetSpecialSkillDamageOnDodge > 0)
                                    {
                                        MonoSingleton<CreatureSpawnManager>.Instance.LaunchGarnetSpecialBullet(creature.Transform.position
                                        , creature.Transform.up, creature.OriginCreatureSlot);
                                    }
                                }
                            }
                        });

                    if (hitResult == Creature.HitResult.Dodged || hitResult == Creature.HitResult.Invincible)
                    {
                        // The text appears at the position before the push.
                        MonoSingleton<UIManager>.Instance.DisplayDodgeText(creaturePos);

                        //變身時觸擱即變身
                        if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Critical) &&
                            MonoSingleton<GlobalStatSystem>.Instance.SkillCriticalEnhance > 0)
                        {
                            creature.MutateCreature();
                        }
                    }
                    else if (hitResult == Creature.HitResult.Blocked)
                    {
                        MonoSingleton<UIManager>.Instance.DisplayBlockText(creaturePos);
                    }
                }
                else {
                    creature.Die();
                    MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Death,
                                                                      creature.Transform.position,
                                                                      Quaternion.LookRotation(creature.Transform.position - MonoSingleton<GameManager>.Instance.bossSpawnPosition.position,
                                                                                              Vector3.back));
                    //根據不同種類的龍蝦播放不同的濺血顏色
                    EffectsManager.Effects effect = EffectsManager.Effects.AutoCreature_BloodStain;
                    Vector3 bloodsplashScale = Vector3.one;

                    // Stain scale depends on type: AutoCreature 0.6–0.8, Creature 0.3–0.5,
                    // CustomCreature 0.8–1. Any other type keeps the AutoCreature stain at scale
                    // 1.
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
                    // Clones die without the death sound.
                    if (!creature.isClone)
                    {
                        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CRAB_DEATH);
                    }
                }
            }
        }
    }

    public void ExplosionEnd()
    {
        gameObject.SetActive(false);
    }

    public void StartExplosion() {
        thisTransform.localScale = Vector3.zero;
        thisTransform.DOScale(1f, 0.4f)
                     .SetEase(explosionTweenEasing)
                     .OnComplete(() => {
                         // Scale goes back to zero before hiding, so the next activation grows
                         // from nothing.
                         thisTransform.localScale = Vector3.zero;
                         gameObject.SetActive(false);
                     });
    }

}
