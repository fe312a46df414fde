using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Offer fairy on its own. Unlike Fairy, it does not notify FairyManager, skips the
/// PearlDropsFromFairies doubling, and plays the activation effect at the world position.
/// </summary>
public class OfferFairy : Drop
{
    /// <summary>
    /// Same names and values as Fairy.Offer; keep both in step.
    /// </summary>
    public enum Offer
    {
        Gem_GoldenRay = 1,
        Gem_TapperCrab = 2,
        Gem_UltimateGoldBoost = 3,
        Gem_Crystals = 4,
        Gem_PrestigeNoReset = 5,
        Gem_Charge = 6,

        // Grouped offers.
        Gem_AllPowers = 7,

        IAP_GemOffer1 = 11,
        IAP_GemOffer2 = 12,

        IAP_GemBundle1 = 21,
        IAP_GemBundle2 = 22,
        IAP_GemBundle3 = 23
    }

    public override bool PickUp(Vector3 tapPosition)
    {
        if(base.PickUp(tapPosition) == true)
        {
            // Without TreasureBlueFairy, the fairy is only activated.
            if(MonoSingleton<GlobalStatSystem>.Instance.TreasureBlueFairy > 0)
            {
                // Calculate the players position.
                Vector3 playerPosition = MonoSingleton<UIManager>.Instance.uiCamera.ScreenToWorldPoint(GameManager.Instance.gameCamera.WorldToScreenPoint(base.transform.position));

                // Now show the crystal.
                if(RandomEx.Chance(5,100))
                {
                    // Create a new crystal, not one we currently have.
                    CrystalData newCrystal = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();

                    // Show the UI.
                    MonoSingleton<CrystalManager>.Instance.AcquireCrystal(newCrystal);

                    // Spawn a new crystal particle.
                    GameObject newkWorldObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CrystalParticle").RequestObject();
                    CrystalParticle crystalParticle = newkWorldObject.GetComponent<CrystalParticle>();
                    // playerPosition goes game world → screen → UI world, so the crystal starts
                    // where the fairy was seen. Its depth matches the gem effect's -40.
                    newkWorldObject.transform.position = playerPosition;
                    newkWorldObject.transform.SetPositionZ(-40f);

                    // Set the crystal.
                    crystalParticle.SetCrystal(newCrystal);

                    // Fly towards the store now!
                    ExplosionParticle crystalParticle_explosion = crystalParticle.explosionParticle;
                    crystalParticle_explosion.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButtonIconSprite.transform);

                    // Final setup.
                    Quaternion spin45 = Quaternion.AngleAxis(UnityEngine.Random.Range(135f,225f), Vector3.forward);
                    // Rotating up by 135–225 degrees about z points the burst downward: 180 gives
                    // (0, -1), and the ends lie 45 degrees either side.
                    Vector3 dir = spin45 * Vector3.up;

                    crystalParticle_explosion.SetExplosion(dir, UnityEngine.Random.Range(500f, 800f));

                    // Enable the particle.
                    newkWorldObject.SetActive(true);
                }
                else
                {
                    // Add currency.
                    int gemAmount = UnityEngine.Random.Range(1,11);

                    // Integer Random.Range excludes the max, so this is 1 to 10 gems, credited
                    // immediately.
                    PlayerSystem.Instance.AddGems(gemAmount);

                    // Show explosion effect.
                    MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(gemAmount,gemAmount,playerPosition,-40);
                }
            }

            // Reached whether or not a reward was given.
            return this.PickUpImmediate();
        }

        return false;
    }

    public override bool PickUpImmediate()
    {
        if(base.PickUpImmediate() == true)
        {
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Fairy_Activate, this.thisTransform.position, null);

            MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedFairiesActivated);
            
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FAIRY_ACTIVATE);
            
            // State is already Inactive here; Kill deactivates the object and stops the loop
            // sound.
            this.Kill();

            return true;
        }

        return false;
    }

    public override void Kill()
    {
        base.Kill();

        this.gameObject.SetActive(false);

        this.thisTransform.DOKill();

        // Stop the loop sound.
        if(MonoSingleton<AudioManager>.isInstanceReady)
        {
            MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.FAIRY_LOOP);
        }
    }

    /// <summary>
    /// Overrides the base so pausing does not collect the fairy.
    /// </summary>
    public override void Pause()
    {
        // Stop audio loop.
        if(MonoSingleton<AudioManager>.isInstanceReady)
        {
            MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.FAIRY_LOOP);
        }

        // Pause the tweens.
        this.thisTransform.DOPause();
    }

    public override void Resume()
    {
        // Resume audio loop.
        if(MonoSingleton<AudioManager>.isInstanceReady)
        {
            MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.FAIRY_LOOP);
        }

        // Resume the tweens.
        this.thisTransform.DOPlay();
    }
}
