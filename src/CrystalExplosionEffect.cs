using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrystalExplosionEffect : VisualEffect
{
    public float explosionForce = 1000f;
    public float explosionForceVariance = 200f;
    public float startAngle;
    public float endAngle = 360f;
    public Transform particleDestination;
    public List<CrystalData> crystalDataList;

    Transform thisTransform;
    ObjectPool particlePool;

    void Awake()
    {
        thisTransform = transform;
        particlePool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CrystalParticle");
    }

    /// <summary>
    /// OnEnable fires the burst and then deactivates the object on the next frame, so every PlayEffect
    /// activation gives exactly one burst.
    /// </summary>
    void OnEnable()
    {
        DoExplosionEffect();
        StartCoroutine(DeactivateNextFrame());
    }

    IEnumerator DeactivateNextFrame()
    {
        yield return null;
        gameObject.SetActive(false);
    }

    void DoExplosionEffect()
    {
        // Each CrystalData gets one pooled particle, so an empty list shows nothing.
        for (var i = 0; i < crystalDataList.Count; i++)
        {
            var particleObject = particlePool.RequestObject();
            var explosionParticle = particleObject.GetComponent<ExplosionParticle>();
            var crystalParticle = particleObject.GetComponent<CrystalParticle>();

            crystalParticle.SetCrystal(crystalDataList[i]);
            // Position and target are set before activation, so the particle starts at this
            // effect's position.
            explosionParticle.transform.position = thisTransform.position;
            explosionParticle.SetTarget(particleDestination);

            // Vector3.up is turned about z by a random angle; the defaults of 0 to 360 cover a
            // full circle.
            var rotation = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward);
            var direction = rotation * Vector3.up;
            // Half the force plus or minus half the variance: with 1000 and 200 this is 400 to
            // 600.
            explosionParticle.SetExplosion(direction, explosionForce / 2f + Random.Range(-explosionForceVariance / 2f, explosionForceVariance / 2f));

            particleObject.SetActive(true);
        }
    }

    public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        gameObject.SetActive(true);
    }
}
