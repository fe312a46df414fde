using UnityEngine;
using System.Collections.Generic;

public class IdolPieceEffect : MonoBehaviour 
{
    public Transform particleEffectHolder;
    public List<ParticleSystem> effectsParticleSystemList;

    private Transform parentTransform;

    #region Public APIs

    public void PlayEffect(Transform parent)
    {
        // The holder is activated before playing, since particle systems on an inactive object do
        // not play.
        SetActiveHolder(true);
        SetParent(parent);
        transform.localPosition = Vector3.zero;

        PlayAllParticleEffects();
    }

    public void StopEffect()
    {
        SetActiveHolder(false);
        SetParent(parentTransform);

        StopAllParticleEffects();
    }

    public void StopAllEmission()
    {
        for (int i = 0; i < effectsParticleSystemList.Count; ++i)
        {
            // StopEmitting lets live particles run out instead of clearing them, and does not
            // touch child systems.
            effectsParticleSystemList[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
        }
    }

    #endregion

    #region Internal methods

    void SetParent(Transform parent)
    {
        particleEffectHolder.SetParent(parent);
    }

    void PlayAllParticleEffects()
    {
        for (int i = 0; i < effectsParticleSystemList.Count; ++i)
        {
            effectsParticleSystemList[i].Play();
        }
    }

    void StopAllParticleEffects()
    {
        for (int i = 0; i < effectsParticleSystemList.Count; ++i)
        {
            effectsParticleSystemList[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
        }
    }

    public void SetActiveHolder(bool active)
    {
        particleEffectHolder.gameObject.SetActiveWithCheck(active);
    }

    void Awake()
    {
        // Captured before any reparenting so StopEffect can return the holder under this object's
        // original parent.
        parentTransform = transform.parent;
        SetActiveHolder(false);
    }


    #endregion
}
