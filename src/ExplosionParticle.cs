using UnityEngine;
using System;

/// <summary>
/// Each fixed step moves by the sum of the pull toward the target, a decaying explosion push and
/// gravity, flattened to z = 0. It raises OnTargetReached when within radius of the target or, with
/// no target, at or below the Y limit.
/// </summary>
public class ExplosionParticle : MonoBehaviour
{
    public event Action<ExplosionParticle> OnTargetReached;

    public Transform target;

    public float radius = 5, vacuumAcceleration = 5, explosionDecay = 0.5f;
    public float maxVacuumSpeed = 5000;
    public bool deactivateAfterReach;

    Transform thisTransform;
    Vector3 explosionDirection = Vector3.zero;
    float startingExplosionSpeed, explosionSpeed, explosionTime, vacuumSpeed;
    float radiusSquared, gravityConstant, gravitySpeed;

    float? positionLimitY;

    #region Methods

    void Awake()
    {
        thisTransform = transform;
        // Squared once in Awake, so changing radius afterwards alters the gizmo but not the
        // collection check.
        radiusSquared = radius * radius;
    }

    void OnEnable()
    {
        vacuumSpeed = 0f;
    }

    void OnDisable()
    {
        target = null;
        // Cleared on disable so a reused particle starts with no target, gravity or Y limit.
        vacuumSpeed = 0f;

        gravityConstant = 0f;
        gravitySpeed = 0f;

        positionLimitY = null;
    }

    void FixedUpdate()
    {
        Vector3 nextVelocity = Vector3.zero;

        // Movement
        // 1. Vacuum
        // 2. Explosion
        // 3. Gravity

        if (target != null)
            nextVelocity += (target.position - thisTransform.position).normalized * vacuumSpeed;

        nextVelocity += explosionDirection * explosionSpeed;
        // Vacuum and explosion are per-second speeds. gravitySpeed is added after this scaling, so
        // it acts as a distance per fixed step.
        nextVelocity *= Time.fixedDeltaTime;

        if (gravityConstant != 0f)
        {
            gravitySpeed += gravityConstant * Time.fixedDeltaTime;
            nextVelocity += new Vector3(0f, gravitySpeed, 0f);
        }

        nextVelocity.Set(nextVelocity.x, nextVelocity.y, 0f);

        thisTransform.Translate(nextVelocity, Space.World);

        if (target != null)
        {
            // A particle is never collected while its outward push is still stronger than the
            // pull.
            if (explosionSpeed < vacuumSpeed)
            {
                float distSq = ((target.position.x - thisTransform.position.x) * (target.position.x - thisTransform.position.x))
                                + ((target.position.y - thisTransform.position.y) * (target.position.y - thisTransform.position.y));

                if (distSq <= radiusSquared)
                {
                    // Collected target
                    if (OnTargetReached != null)
                        OnTargetReached(this);

                    // Without deactivateAfterReach, the event fires again on every step the
                    // particle stays in range.
                    if (deactivateAfterReach)
                        gameObject.SetActive(false);
                }
            }

            // Grows by at least 1 per step, otherwise geometrically, capped at maxVacuumSpeed.
            // With acceleration 5 and a 0.02 s step, it gains 1 per step up to 10, then 10% per
            // step.
            vacuumSpeed = Mathf.Min(vacuumSpeed + Mathf.Max(vacuumSpeed * vacuumAcceleration * Time.fixedDeltaTime, 1f), maxVacuumSpeed);
        }
        else
        {
            // Check y if end.
            if (positionLimitY != null && thisTransform.position.y <= positionLimitY)
            {
                if (OnTargetReached != null)
                    OnTargetReached(this);

                if (deactivateAfterReach)
                    gameObject.SetActive(false);
            }
        }

        // Decays by elapsed seconds: start 1000 with decay 0.5 gives 500 after 1 s. Updates stop
        // once it drops below 1.
        if (explosionSpeed >= 1f)
            explosionSpeed = startingExplosionSpeed * Mathf.Pow(explosionDecay, Time.time - explosionTime);

        if (explosionSpeed < 1f || Mathf.Approximately(explosionSpeed, 1f))
            explosionSpeed = 0f;
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
        vacuumSpeed = 0f;
    }

    public void SetExplosion(Vector3 explosionDirection, float explosionForce)
    {
        this.explosionDirection = explosionDirection.normalized;
        explosionSpeed = explosionForce;
        startingExplosionSpeed = explosionForce;
        explosionTime = Time.time;
    }

    public void SetGravity(float gravity)
    {
        // Stored negated so a positive gravity pulls toward -y.
        gravityConstant = -gravity;
        gravitySpeed = 0f;
    }

    public void SetPositionLimitY(float y)
    {
        positionLimitY = y;
    }

    #endregion

    #region Editor

    void OnDrawGizmosSelected()
    {
        GizmosEx.DrawWireCircle(transform.position, radius, Vector3.forward);
    }

    #endregion
}
