using UnityEngine;

public class CrystalParticle : MonoBehaviour
{
    public ExplosionParticle explosionParticle;
    public tk2dBaseSprite crystalSprite;

    /// <summary>
    /// Keeps references that were saved under the field's old name.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAsAttribute("particleSystem")]
    public ParticleSystem effectsParticleSystem;

    public void SetCrystal(CrystalData crystalData)
    {
        // Only the sprite changes, chosen by crystalIndex.
        crystalSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(crystalData.crystalIndex));
    }
}
