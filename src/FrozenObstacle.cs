using UnityEngine;

/// <summary>
/// Ice that holds a frozen creature. A hit from a creature or a monster roar shatters it.
/// </summary>
public class FrozenObstacle : MonoBehaviour
{
    public Collider2D obstacleCollider;
    public tk2dBaseSprite obstacleSprite;
    public Transform thisTransform;

    Creature frozenCreature;

    public void AssignFrozenCreature(Creature creature)
    {
        frozenCreature = creature;
    }

    public void Show()
    {
        gameObject.SetActiveWithCheck(true);
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.CompareTag("Creature"))
        {
            Creature creature = coll.gameObject.GetComponent<Creature>();
            if (creature != null)
            {
                // The creature that hits the ice also dies, as well as the one frozen inside.
                creature.Die();
                MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Hit, creature.Transform.position,
                                                                    Quaternion.LookRotation(creature.Transform.position - thisTransform.position));
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ICE_BREAK);

                MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.FreezeObstacle_Break, thisTransform.position,
                                                                    Quaternion.LookRotation(thisTransform.position - creature.Transform.position, Vector3.back));

                Clear();
            }
        }
        else if (coll.CompareTag("MonsterRoar"))
        {
            // A roar shatters the ice without killing the creature that caused it.
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.FreezeObstacle_Break, thisTransform.position,
                                                                Quaternion.LookRotation(thisTransform.position - coll.transform.position, Vector3.back));
            Clear();

        }

    }

    public void SetSpriteScale(Vector3 scale)
    {
        obstacleSprite.scale = scale;
    }

    /// <summary>
    /// The ice is hidden only when a creature is assigned. Without one, the break effects play but
    /// the ice stays active. Nulling the reference makes later calls do nothing.
    /// </summary>
    public void Clear()
    {
        if (frozenCreature != null)
        {
            frozenCreature.Die();
            this.gameObject.SetActiveWithCheck(false);
            frozenCreature = null;
        }
    }
}
