using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Tappable fairy. Every type ends in PickUpImmediate, which hands it to FairyManager, plays
/// effects and deactivates it. Only Offer fairies grant a reward in this class.
/// </summary>
public class Fairy : Drop
{
    public enum Bonus
    {
        Player_GoldSmall = 0,
        Player_GoldLarge,

        Player_GemSmall,
        Player_GemLarge,

        Skill_AutoSpawn,
        Skill_Critical,
        Skill_ExtraAutoCreature,
        Skill_ExtraPlayerCreature,
        Skill_Gold,

        StatBoost_Speed,
        
        Modifier_GoldenMonster,
    }

    // IDs, do not reorder!
    public enum Offer
    {
        /// <summary>
        /// OfferFairy.Offer repeats these names and values; change both together.
        /// </summary>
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

    public enum Type
    {
        Normal = 0,
        Premium = 1,
        Offer = 2,
        Event = 3
    }

    [HideInInspector]
    public bool isTutorialFairy = false;

    [HideInInspector]
    public Fairy.Type type = Fairy.Type.Normal;

    private bool isInit = false;

    public void Init()
    {
        if(isInit == false)
        {
            isInit = true;
        }
    }

    public override bool PickUp(Vector3 tapPosition)
    {
        bool disableStatsButton = MonoSingleton<EventBugManager>.Instance.IsPremiumSpawning ? false : true;
        if(base.PickUp(tapPosition) == true)
        {
            if(this.type == Fairy.Type.Normal || this.type == Fairy.Type.Premium)
            {
                // Normal and Premium fairies get no reward here, only the burst effect, and only
                // when ExplodingFairy is above zero.
                if(MonoSingleton<GlobalStatSystem>.Instance.ExplodingFairy > 0)
                {
                    MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.ExplodingFairy, this.thisTransform.position, null);

                    MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUTTERFLY_EXPLOSION);
                }

                return this.PickUpImmediate();
            }
            else if(this.type == Fairy.Type.Offer)
            {
                // Without TreasureBlueFairy, an Offer fairy is activated with no crystal or gems.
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
                        GameObject crystalParticleObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CrystalParticle").RequestObject();
                        CrystalParticle crystalParticle = crystalParticleObject.GetComponent<CrystalParticle>();
                        // playerPosition goes game world → screen → UI world, so the reward
                        // appears where the fairy was seen on screen.
                        crystalParticleObject.transform.position = playerPosition;
                        // Same depth as the gem explosion effect below (-40).
                        crystalParticleObject.transform.SetPositionZ(-40f);

                        // Set the crystal.
                        crystalParticle.SetCrystal(newCrystal);

                        // Fly towards the store now!
                        ExplosionParticle crystalParticle_explosion = crystalParticle.explosionParticle;
                        crystalParticle_explosion.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButtonIconSprite.transform);

                        // Final setup.
                        Quaternion spin45 = Quaternion.AngleAxis(UnityEngine.Random.Range(135f,225f), Vector3.forward);
                        // Rotating up by 135–225 degrees about z aims the burst downward: 135
                        // gives (-0.71, -0.71), 180 gives (0, -1), 225 gives (0.71, -0.71).
                        Vector3 dir = spin45 * Vector3.up;

                        crystalParticle_explosion.SetExplosion(dir, UnityEngine.Random.Range(500f, 800f));

                        // Enable the particle.
                        crystalParticleObject.SetActive(true);
                    }
                    else
                    {
                        // Add currency.
                        int gemAmount = UnityEngine.Random.Range(1,11);
                        
                        // Global upgrade.
                        if(MonoSingleton<GlobalStatSystem>.Instance.PearlDropsFromFairies > 0)
                        {
                            // Integer Random.Range excludes the max, so the base is 1 to 10.
                            // Doubling makes it 2 to 20 and always even; for example, 7 becomes
                            // 14.
                            gemAmount *= 2;
                        }

                        // Gems are credited here; the explosion after it is only visual.
                        PlayerSystem.Instance.AddGems(gemAmount);
                        
                        // Show explosion effect.
                        MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(gemAmount,gemAmount,playerPosition,-40);
                    }
                }

                return this.PickUpImmediate();
            }
            else
            {
                return this.PickUpImmediate();
            }
        }

        return false;
    }

    public override bool PickUpImmediate()
    {
        if(base.PickUpImmediate() == true)
        {
            // Reported before Kill deactivates the object.
            MonoSingleton<FairyManager>.Instance.PickUpFairy(this);

            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Fairy_Activate, MonoSingleton<UIManager>.Instance.GameWorldToUiPosition(this.thisTransform.position), null);

            MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedFairiesActivated);

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FAIRY_ACTIVATE);
            
            // Kill deactivates the object, which unregisters it through OnDisable. State is
            // already Inactive, so a repeat call returns false.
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
    /// Unlike the base, pausing keeps the fairy alive: only its sound and tweens stop.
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
