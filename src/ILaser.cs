using UnityEngine;

/// <summary>
/// A laser that KingMount fires at a target.
/// </summary>
public interface ILaser
{
    Transform transform { get; }

    void StartLaser();

    void EndLaser();

    void SetTarget(Vector3 targetPos);

    void PlayHitEffects();
}
