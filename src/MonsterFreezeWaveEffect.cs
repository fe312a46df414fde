using UnityEngine;

public class MonsterFreezeWaveEffect : MonsterRoarEffect
{
    /// <summary>
    /// Freezes instead of killing. A pooled FrozenObstacle is placed on the creature with a random
    /// rotation and the creature's frozenScale.
    /// </summary>
    protected override void HitCreature(Creature creature)
    {
        // Show frozen obstacle
        creature.Freeze();
 
        var go = MonoSingleton<ObjectPoolManager>.Instance.RequestObject("FrozenObstacle");
        var frozenObstacle = go.GetComponent<FrozenObstacle>();
        go.transform.position = creature.Transform.position;
        go.transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));
        frozenObstacle.SetSpriteScale(creature.frozenScale);
        frozenObstacle.AssignFrozenCreature(creature);
        frozenObstacle.Show();
    }
}
