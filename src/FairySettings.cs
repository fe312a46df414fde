/*
 * Tunes fairy appearances: three weighted bonus pools, spawn intervals, a premium chance, obscured
 * gold multipliers and gem amounts, an offer list with its chance, cooldown and unlock rule, and
 * an event cooldown. The getters split a pool into parallel arrays of kind and weight. Lookups by
 * kind go through dictionaries that are built on first use and then kept.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FairySettings : ScriptableObject
{
    public FairyBonusData[] basicBonuses;
    public FairyBonusData[] normalBonuses;
    public FairyBonusData[] premiumBonuses;

    public float minInterval;
    public float maxInterval;
    public int premiumChance;

    public ObscuredInt smallGoldMultiplier;
    public ObscuredInt largeGoldMultiplier;
    
    public ObscuredInt smallGemAmount;
    public ObscuredInt largeGemAmount;

    public FairyOfferData[] offers;
    public int offerFairyBaseChance;
    public float offerFairyCooldown;
    public float offerFairyMaxUnseenTime;
    public int offerFairyUnlockProgressRequirement;

    public float eventFairyCooldown;
    
    private Dictionary<Fairy.Bonus, FairyBonusData> allBonusDataDictionary;
    
    private Dictionary<Fairy.Offer, FairyOfferData> allOfferDataDictionary;

    public void GetBasicBonuses(out Fairy.Bonus[] bonuses, out int[] weight)
    {
        GetBonuses(basicBonuses, out bonuses, out weight);
    }
    
    public void GetNormalBonuses(out Fairy.Bonus[] bonuses, out int[] weight)
    {
        GetBonuses(normalBonuses, out bonuses, out weight);
    }

    public void GetPremiumBonuses(out Fairy.Bonus[] bonuses, out int[] weight)
    {
        GetBonuses(premiumBonuses, out bonuses, out weight);
    }

    /// <summary>
    /// Index i of both outputs comes from the same entry, so bonuses[i] has weight[i]. An empty
    /// pool yields two empty arrays, and a null pool throws.
    /// </summary>
    private void GetBonuses(FairyBonusData[] bonusWeights, out Fairy.Bonus[] bonuses, out int[] weight)
    {
        bonuses = new Fairy.Bonus[bonusWeights.Length];
        weight = new int[bonusWeights.Length];
        
        for (int i = 0 ; i < bonusWeights.Length ; i++)
        {
            bonuses[i] = bonusWeights[i].bonus;
            weight[i] = bonusWeights[i].weight;
        }
    }

    public FairyBonusData GetBonusData(Fairy.Bonus bonus)
    {
        CheckAllBonusDataDictionary();
        // A kind that is not in the dictionary makes the indexer throw KeyNotFoundException.
        return allBonusDataDictionary[bonus];
    }
    
    private void CheckAllBonusDataDictionary()
    {
        // basicBonuses are left out, so a basic bonus is found only if it also appears in the
        // normal or premium pool. When the same kind appears in both, the premium entry overwrites
        // the normal one. The dictionary is built once, so later runtime edits to the pools are
        // not picked up.
        if (allBonusDataDictionary == null)
        {
            allBonusDataDictionary = new Dictionary<Fairy.Bonus, FairyBonusData>();

            foreach(FairyBonusData bonus in normalBonuses)
            {
                allBonusDataDictionary[bonus.bonus] = bonus;
            }
            
            foreach(FairyBonusData bonus in premiumBonuses)
            {
                allBonusDataDictionary[bonus.bonus] = bonus;
            }
        }
    }

    public void GetOffers(out Fairy.Offer[] offers, out int[] weight)
    {
        offers = new Fairy.Offer[this.offers.Length];
        weight = new int[this.offers.Length];
        
        for (int i = 0 ; i < this.offers.Length ; i++)
        {
            offers[i] = this.offers[i].offer;
            weight[i] = this.offers[i].weight;
        }
    }
    
    public FairyOfferData GetOfferData(Fairy.Offer offer)
    {
        CheckAllOfferDataDictionary();
        return allOfferDataDictionary[offer];
    }
    
    private void CheckAllOfferDataDictionary()
    {
        // Built lazily, the same way as the bonus dictionary. If an offer kind is repeated, the
        // later entry wins.
        if (allOfferDataDictionary == null)
        {
            allOfferDataDictionary = new Dictionary<Fairy.Offer, FairyOfferData>();

            for (int i = 0; i < offers.Length; i++)
            {
                allOfferDataDictionary[offers[i].offer] = offers[i];
            }
        }
    }
}
