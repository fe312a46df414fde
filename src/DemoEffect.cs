using UnityEngine;

public class DemoEffect : MonoBehaviour
{
    public Transform source;

    public EffectsManager.Effects effectType;

    public Transform[] creatures;

    [Space(50)]
    public bool playEffect = false;
    
    private void PlayEffect()
    {
        foreach (Transform creature in creatures)
        {
            // Each effect faces along the line from source to creature.
            EffectsManager.Instance.PlayEffect(effectType, creature.position, Quaternion.LookRotation(creature.position - source.position));
            Debug.Log("Play Effect");
        }
    }
    
    /// <summary>
    /// The inspector toggle works as a one-shot button: it plays once, then clears itself.
    /// </summary>
    private void FixedUpdate()
    {
        if (playEffect)
        {
            PlayEffect();
            playEffect = false;
        }
    }

    private void Awake()
    {
        // Plays one death effect at this object's position on load, whatever the toggle is set to.
        EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Death, transform.position);
    }
}
