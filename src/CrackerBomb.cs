using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Flies to a target along a spinning three-stage path, explodes delayExplosion seconds after
/// launch, kills creatures within radius, then disables itself.
/// </summary>
public class CrackerBomb : MonoBehaviour
{
    const string monsterTongueLayer = "MonsterTongue";
    const string effectLayer = "Effects";

    [Header("VisualEffect")]
    [Space(5)]
    public Renderer imageRenderer;
    public GameObject particleFX;
    [FormerlySerializedAs("curve")] public AnimationCurve scalingCurve;

    Transform myTransform;
    bool hasLaunched;

    [Header("Launch")]
    public float speed = 1000;

    [Header("Explosion")]
    [Space(5)]
    public float delayExplosion = 2;
    public float radius = 3;
    public string layerMask = "Creature";


    public void ActivateBomb()
    {
        myTransform = transform;

        // Dropping z here lets the overlap test use only x and y.
        Vector2 pos = new Vector3(transform.position.x, transform.position.y);

        MonoSingleton<EffectsManager>.Instance.PlayEffect(
                                            EffectsManager.Effects.CrackerEffect,
                                            myTransform.position - new Vector3(0, -800 / 100, 0),
                                            Quaternion.identity);

        // Only the single layer named by layerMask is hit. Colliders must also have z between -0.2
        // and 0.2.
        Collider2D[] coll = Physics2D.OverlapCircleAll(pos, radius, 1 << LayerMask.NameToLayer(layerMask), -0.2f, 0.2f);
        if (coll != null)
        {
            for (int i = 0; i < coll.Length; i++)
            {
                if (coll[i].GetComponent<Creature>() != null)
                {
                    Creature creature = coll[i].GetComponent<Creature>();

                    if (!creature.AttackedByMonster())
                    {
                        continue;
                    }

                    creature.Die();

                    MonoSingleton<EffectsManager>.Instance.PlayEffect(
                                                EffectsManager.Effects.Creature_Death,
                                                creature.Transform.position,
                                                Quaternion.LookRotation(creature.Transform.position - transform.position, Vector3.back));

                    // Any other creature type gets the auto stain at scale 1.
                    EffectsManager.Effects bloodEffects = EffectsManager.Effects.AutoCreature_BloodStain;

                    Vector3 bloodScale = Vector3.one;

                    if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
                    {
                        bloodEffects = EffectsManager.Effects.AutoCreature_BloodStain;
                        bloodScale = Vector3.one * UnityEngine.Random.Range(0.6f, 0.8f);

                    }
                    else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature)
                    {
                        bloodEffects = EffectsManager.Effects.Creature_BloodStain;
                        bloodScale = Vector3.one * UnityEngine.Random.Range(0.3f, 0.5f);
                    }
                    else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.CustomCreature)
                    {
                        bloodEffects = EffectsManager.Effects.AutoCreature_BloodStain;
                        bloodScale = Vector3.one * UnityEngine.Random.Range(0.8f, 1f);
                    }

                    MonoSingleton<EffectsManager>.Instance.PlayEffect(
                                                        bloodEffects,
                                                        creature.Transform.position,
                                                        Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward),
                                                        bloodScale);
                    
                    // Clones die without the death sound.
                    if (!creature.isClone)
                    {
                        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CRAB_DEATH, false, 1);
                    }
                }
            }
        }

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FIREWORK_EXPLORE, false, 1);
        DeactivateBomb();
    }

    public void DeactivateBomb ()
    {
        // Cancelling the timer stops a pending explosion from firing after an early deactivation,
        // for example when the object is disabled in flight.
        CancelInvoke("ActivateBomb");
        Die();
    }

    public void LaunchBomb(Vector3 fromPos, Vector3 targetPos, float thresholdY)
    {
        // This guard blocks a second launch and a second timer. Reset clears it, so a reused bomb
        // can launch again.
        if (!hasLaunched)
        {
            hasLaunched = true;
            LaunchBehaviorCurve(fromPos, targetPos, thresholdY);
            Invoke("ActivateBomb", delayExplosion);
        }
    }

    // NOT USED
    void LaunchBehavior(Vector3 fromPos, Vector3 targetPos, float thresholdY)
    {
        Vector3 startPos = fromPos;
        Vector3 endPos = targetPos;
        Vector3 direction = endPos - startPos;
        float magnitude = direction.magnitude;
        Vector3 normalDirection = direction / magnitude;
        float duration = magnitude / speed;
        Vector3 endVector = normalDirection * magnitude;

        Sequence seq = DOTween.Sequence();

        // special treatment to change the layer
        seq.OnUpdate(() => OnAfterMouth(thresholdY));

        Vector3 posOffset = startPos + endVector * 0.3f;
        seq.Insert(0, transform.DOMove(posOffset, 0.4f * duration, true));
        seq.Insert(0, transform.DOScale(new Vector3(1.7f, 1.7f, 1f), duration).SetEase(scalingCurve));

        int rotateSpeed = 0;
        rotateSpeed = UnityEngine.Random.Range(0, 2) == 0 ? UnityEngine.Random.Range(-230, -260) : UnityEngine.Random.Range(230, 260);

		// faster version
		rotateSpeed *= 3;

        seq.Insert(0, transform.DOBlendableRotateBy(new Vector3(0f, 0f, (float)rotateSpeed), 0.4f * duration, RotateMode.WorldAxisAdd));

        posOffset = startPos + endVector * 0.8f;
        seq.Insert(0.4f * duration, transform.DOMove(posOffset, 0.4f * duration, true));
        seq.Insert(0.4f * duration, transform.DOBlendableRotateBy(new Vector3(0f, 0f, (float)rotateSpeed * 0.7f), 0.4f * duration, RotateMode.WorldAxisAdd));

        posOffset = endPos;
        seq.Insert(0.8f * duration, transform.DOMove(posOffset, 0.2f * duration, true));
        seq.Insert(0.8f * duration, transform.DOBlendableRotateBy(new Vector3(0f, 0f, (float)rotateSpeed * 0.1f), 0.2f * duration, RotateMode.WorldAxisAdd));
        seq.OnComplete(() => SwitchLayer(monsterTongueLayer));
    }

    void LaunchBehaviorCurve(Vector3 fromPos, Vector3 targetPos, float thresholdY)
    {
        Vector3 startPos = fromPos;
        Vector3 endPos = targetPos;
        Vector3 direction = endPos - startPos;
        float magnitude = direction.magnitude;
        Vector3 normalDirection = direction / magnitude;
        // Example: a distance of 500 at speed 1000 takes 0.5 s. The bomb reaches 30% by 0.2 s, 80%
        // by 0.4 s and the target at 0.5 s.
        float duration = magnitude / speed;
        Vector3 endVector = normalDirection * magnitude;

        Sequence seq = DOTween.Sequence();
        // special treatment to change the layer
        seq.OnUpdate(() => OnAfterMouth(thresholdY));

        // Scales to 1.7 over the whole flight, shaped by scalingCurve.
        seq.Insert(0, transform.DOScale(new Vector3(1.7f, 1.7f, 1f), duration).SetEase(scalingCurve));

        int rotateSpeed = 0;
        // Each spin direction has an even chance. The integer Range excludes its max.
        rotateSpeed = UnityEngine.Random.Range(0, 2) == 0 ? UnityEngine.Random.Range(-230, -260) : UnityEngine.Random.Range(230, 260);

        // faster version
        rotateSpeed *= 3;

        // The spin slows across the three stages: the full amount, then 0.7, then 0.1 of it.
        seq.Insert(0, transform.DOBlendableRotateBy(new Vector3(0f, 0f, (float)rotateSpeed), 0.4f * duration, RotateMode.WorldAxisAdd));
        seq.Insert(0.4f * duration, transform.DOBlendableRotateBy(new Vector3(0f, 0f, (float)rotateSpeed * 0.7f), 0.4f * duration, RotateMode.WorldAxisAdd));
        seq.Insert(0.8f * duration, transform.DOBlendableRotateBy(new Vector3(0f, 0f, (float)rotateSpeed * 0.1f), 0.2f * duration, RotateMode.WorldAxisAdd));

        Vector3 posOffset = startPos + endVector * 0.3f;
        // Snapping is on, so positions are rounded to whole units.
        seq.Insert(0, transform.DOMove(posOffset, 0.4f * duration, true));

        posOffset = startPos + endVector * 0.8f;
        seq.Insert(0.4f * duration, transform.DOMove(posOffset, 0.4f * duration, true));

        posOffset = endPos;
        seq.Insert(0.8f * duration, transform.DOMove(posOffset, 0.2f * duration, true));

        // On arrival it drops back to the monster tongue layer.
        seq.OnComplete(() => SwitchLayer(monsterTongueLayer));
    }

    void SwitchLayer(string layer)
    {
        imageRenderer.sortingLayerName = layer;
    }

    void OnAfterMouth(float y)
    {
        // The layer check makes the switch and particle start happen only once per flight.
        if (imageRenderer.sortingLayerName != effectLayer)
        {
            if (transform.position.y < y)
            {
                particleFX.SetActive(true);
                SwitchLayer(effectLayer);
            }
        }
    }

    void Reset ()
    {
        if (imageRenderer.sortingLayerName != monsterTongueLayer)
        {
            SwitchLayer(monsterTongueLayer);
        }

        particleFX.SetActive(false);
        hasLaunched = false;
    }

    void Die()
    {
        Reset();
        this.gameObject.SetActive(false);
    }

    void OnEnable ()
    {
        // Resetting on enable puts a reused bomb back on its starting layer with particles off.
        Reset();
    }

    void OnDisable()
    {
        // Disabling mid-flight cancels the pending explosion. Die runs Reset again here.
        DeactivateBomb();
    }
}
