/*
 * Tracks store promotions and their state: active (kept both as a list and by promotion id),
 * completed ids and expired ids, plus a lookup by product id. Load may first create the local
 * pearl offer pack promotion, then LoadPromotionsAsync queries the server. If that fails, it falls
 * back to an ObscuredPrefs cache and retries the server every 120 seconds until it succeeds. A
 * promotion's effective end is expireDate if set, otherwise endDate. Once past it, the promotion
 * moves to the expired ids, either on an IsPromotionActive check or on save. Completion counts up
 * to maxCompleteCount and then moves the promotion to the completed ids. State is saved through
 * SaveGameSystem under "Promotions".
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Parse;
using Newtonsoft.Json;

public class PromotionManager : MonoSingleton<PromotionManager>, ISaveGameDataHandler
{
    #region Nested Class

    public class Promotion
    {
        public enum Status
        {
            /// <summary>
            /// Completed follows Active and so has the value 1. Expired is -1.
            /// </summary>
            Active = 0, Completed, Expired = -1
        }

        public string id;
        public string productId;
        public DateTime endDate;
        /// <summary>
        /// When set, this replaces endDate as the effective end. It is set only for the pearl offer
        /// pack, through SetPearlOfferPackPromotionExpireDate.
        /// </summary>
        public DateTime? expireDate;
        /// <summary>
        /// Set true for promotions that came from the server or the cache. The locally created
        /// pearl offer pack keeps false, which makes GetSaveGameData keep it.
        /// </summary>
        public bool isOnline;
        public int maxCompleteCount;
        public int completedCount;
        public Status status;
    }

    /// <summary>
    /// The subset of a Promotion written to the local cache. Progress and status are not part of
    /// it.
    /// </summary>
    private class CachedPromotion
    {
        public string id;
        public string productId;
        public System.DateTime endDate;
        public int maxCompleteCount;

        /// <summary>
        /// Parameterless constructor used when Json.NET reads the cache back.
        /// </summary>
        public CachedPromotion() { }

        public CachedPromotion(Promotion promo)
        {
            id = promo.id;
            productId = promo.productId;
            endDate = promo.endDate;
            maxCompleteCount = promo.maxCompleteCount;
        }
    }
    #endregion
    #region Fields
    private const string CACHE_KEY = "CACHE_PROMO";
    private bool isPromotionLoaded = false;
    private bool isPromotionLoadedFromServer = false;
    /// <summary>
    /// activePromotionsByPromoId and activePromotionsList hold the same promotions.
    /// AddActivePromotion and RemoveActivePromotion keep them in step.
    /// </summary>
    private Dictionary<string, Promotion> activePromotionsByPromoId = new Dictionary<string, Promotion>();
    /// <summary>
    /// The first promotion registered for a product id keeps that slot. Nothing in this class
    /// removes entries, so a product can map to a promotion that has since completed or expired.
    /// </summary>
    private Dictionary<string, Promotion> currentPromotionsByProductId = new Dictionary<string, Promotion>();
    private List<Promotion> activePromotionsList = new List<Promotion>();
    private List<string> completedPromotionsIdList = new List<string>();
    private List<string> expiredPromotionsIdList = new List<string>();
    #endregion

    #region Properties
    public bool IsPromotionLoaded
    {
        get { return isPromotionLoaded; }
    }
    #endregion

    #region MonoBehaviour
    protected override void init()
    {
        base.init();
        
        SaveGameSystem.Instance.RegisterSaveGameData("Promotions", this);
    }
    #endregion
    public void Load()
    {
        if (PlayerSystem.Instance.PrestigeCount > 0)
        {
            CreateFirstPearlOfferPackPromotion();
        }
        StartCoroutine(LoadPromotionsAsync());
    }

    public IEnumerator LoadPromotionsAsync()
    {
        // The server attempt always runs first. The cache is read only when it did not succeed.
        yield return StartCoroutine(LoadPromotionsFromServerAsync());

        if (!isPromotionLoadedFromServer)
        {
            if (ObscuredPrefs.HasKey(CACHE_KEY))
            {
                string jsonString = ObscuredPrefs.GetString(CACHE_KEY);
                var cachedPromoList = JsonConvert.DeserializeObject<List<CachedPromotion>>(jsonString);
                DateTime currentDateTime = DateTime.UtcNow;
                
                // Uses server time when synced, otherwise device UTC, to drop cached promotions
                // that have ended.
                if (TimeManager.Instance.IsServerTimeSync)
                {
                    currentDateTime = TimeManager.Instance.ServerUtcTime;
                }
                
                for (int i = 0; i < cachedPromoList.Count; i++)
                {
                    var cachedPromoItem = cachedPromoList[i];
                
                    if (cachedPromoItem.endDate.CompareTo(currentDateTime) > 0)
                    {
                        string cachedPromoId = cachedPromoItem.id;
                        Promotion promoItem;
                
                        // AddActivePromotion skips ids already completed or expired. Such an
                        // object is still filled in below and can still be registered by product
                        // id.
                        if (!activePromotionsByPromoId.ContainsKey(cachedPromoId))
                        {
                            promoItem = new Promotion();
                            promoItem.id = cachedPromoId;
                            promoItem.productId = cachedPromoItem.productId;
                            AddActivePromotion(promoItem);
                        }
                        else
                        {
                            promoItem = activePromotionsByPromoId[cachedPromoId];
                        }
                        promoItem.endDate = cachedPromoItem.endDate;
                        // Cached entries count as online because they came from a server response
                        // earlier.
                        promoItem.isOnline = true;
                        promoItem.maxCompleteCount = cachedPromoItem.maxCompleteCount;
                
                        if (completedPromotionsIdList.Contains(promoItem.id))
                        {
                            promoItem.status = Promotion.Status.Completed;
                        }
                        
                        if (!currentPromotionsByProductId.ContainsKey(promoItem.productId))
                        {
                            currentPromotionsByProductId.Add(promoItem.productId, promoItem);
                        }
                    }
                }
            }
            
            // Retries the server in the background. isPromotionLoaded is set right after, so
            // loading counts as done with cache data only.
            StartCoroutine(CheckLoadFromServer());
        }

        isPromotionLoaded = true;
    }

    IEnumerator LoadPromotionsFromServerAsync()
    {
        if (NetworkUtils.IsConnectionReachable())
        {
            var query = new ParseQuery<ParseObject>("Promotions");
            // Asks for promotions flagged active, whose start and end bracket the current server
            // time, and whose minVersion is not above this build's version code.
            var task = query
                .WhereEqualTo("isActive", true)
                .WhereLessThanOrEqualTo("startDate", TimeManager.Instance.ServerUtcTime)
                .WhereGreaterThanOrEqualTo("endDate", TimeManager.Instance.ServerUtcTime)
                .WhereLessThanOrEqualTo("minVersion", GameVersion.Instance.GetVersionCode())
                .FindAsync();
            // Polls the task each frame for at most 10 seconds. After a timeout the result is
            // ignored even if it arrives later.
            Timeout t = TimeoutHelper.CreateTimeout(10.0f);
            while (!task.IsCompleted && !t.HasReached)
            {
                yield return null;
            }
            if (task.IsFaulted || task.IsCanceled || t.HasReached)
            {
                if (task.IsFaulted || task.IsCanceled)
                    Debug.LogWarningFormat("GetPromotionsCoroutine Error {0}", task.Exception.InnerExceptions[0].Message);
            }
            else if (task.Result != null)
            {
                var promoList = new List<ParseObject>(task.Result);
                var cachedPromoList = new List<CachedPromotion>(promoList.Count);
                
                for (int i = 0; i < promoList.Count; i++)
                {
                    var promoItem = promoList[i];
                    string promoId = promoItem.ObjectId;
                    Promotion promoObj;
                   
                    if (!activePromotionsByPromoId.ContainsKey(promoId))
                    {
                        promoObj = new Promotion();
                        promoObj.id = promoId;

                        // A promotion with no productId gets an empty string, so all such
                        // promotions share one product-id slot.
                        if (!promoItem.TryGetValue<string>("productId", out promoObj.productId))
                        {
                            promoObj.productId = string.Empty;
                        }

                        AddActivePromotion(promoObj);
                    }
                    else
                    {
                        promoObj = activePromotionsByPromoId[promoId];
                    }
                    // End date and completion limit are refreshed from the server even for
                    // promotions already known locally.
                    promoObj.endDate = promoItem.Get<DateTime>("endDate");
                    promoObj.isOnline = true;
                    promoObj.maxCompleteCount = promoItem.Get<int>("maxCompleteCount");

                    if (completedPromotionsIdList.Contains(promoObj.id))
                    {
                        promoObj.status = Promotion.Status.Completed;
                    }

                    if (!currentPromotionsByProductId.ContainsKey(promoObj.productId))
                    {
                        currentPromotionsByProductId.Add(promoObj.productId, promoObj);
                    }

                    var cachedPromoItem = new CachedPromotion(promoObj);
                    cachedPromoList.Add(cachedPromoItem);
                }
                // This flag ends the CheckLoadFromServer loop.
                isPromotionLoadedFromServer = true;

                // The cache is overwritten with exactly this response, so promotions the server no
                // longer returns drop out of it.
                string jsonString = JsonConvert.SerializeObject(cachedPromoList);
                ObscuredPrefs.SetString(CACHE_KEY, jsonString);
            }
        }
        else
        {
            // No connection leaves the loaded flag false, which leads to the cache fallback.
            yield break;
        }
    }
    
    private IEnumerator CheckLoadFromServer()
    {
        // Keeps waiting 120 seconds and retrying until one query succeeds. Offline, this loop
        // never ends.
        while (!isPromotionLoadedFromServer)
        {
            yield return new WaitForSeconds(120.0f);
            yield return StartCoroutine(LoadPromotionsFromServerAsync());
        }
    }

    public Promotion GetPromotionByPromotionId(string promotionId)
    {
        if (activePromotionsByPromoId.ContainsKey(promotionId))
        {
            return activePromotionsByPromoId[promotionId];
        }
        return null;
    }

    public Promotion GetPromotionByProductId(string productId)
    {
        if (currentPromotionsByProductId.ContainsKey(productId))
        {
            return currentPromotionsByProductId[productId];
        }
        return null;
    }

    /// <summary>
    /// Looks only at the id lists. An id can be in neither list and still not be active.
    /// </summary>
    public bool IsPromotionCompletedOrExpired(string promotionId)
    {
        if (expiredPromotionsIdList.Contains(promotionId) || completedPromotionsIdList.Contains(promotionId))
        {
            return true;
        }
        return false;
    }
    
    public bool IsPromotionActive(string promotionId)
    {
        if (activePromotionsByPromoId.ContainsKey(promotionId))
        {
            DateTime endDate;
            
            // Effective end: expireDate if set, otherwise endDate.
            if (activePromotionsByPromoId[promotionId].expireDate.HasValue)
            {
                //Check for first pearl offer pack
                endDate = activePromotionsByPromoId[promotionId].expireDate.Value;
            }
            else
            {
                //Normal promotion 
                endDate = activePromotionsByPromoId[promotionId].endDate;
            }

            
            if (TimeManager.Instance.IsServerTimeSync)
            {
                // With server time, a promotion that has ended is moved out of the active set
                // here. The next call then returns false from the lookup.
                if (endDate.CompareTo(TimeManager.Instance.ServerUtcTime) < 0)
                {
                    ExpirePromotion(activePromotionsByPromoId[promotionId]);
                    return false;
                }
            }
            else
            {
                // Without server sync, device time is used and the promotion is only reported as
                // inactive. Its lists are left unchanged.
                if (endDate.CompareTo(DateTime.UtcNow) < 0)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    public float GetPromotionRemainingTime(string promotionId)
    {

        // Returns 0 for inactive promotions. Otherwise, an end 90 seconds after server time gives
        // 90.
        if (IsPromotionActive(promotionId))
        {
            var promoItem = activePromotionsByPromoId[promotionId];
            DateTime endDate;

            if (promoItem.expireDate.HasValue)
            {
                //Check for first pearl offer pack
                endDate = promoItem.expireDate.Value;
            }
            else
            {
                //Normal promotion 
                endDate = promoItem.endDate;
            }

            return Convert.ToSingle(endDate.Subtract(TimeManager.Instance.ServerUtcTime).TotalSeconds);
        }
        return 0;
    }

    private void AddActivePromotion(Promotion promo)
    {
        // Refuses duplicates and any id already recorded as completed or expired, so an id that
        // has finished is never made active again.
        if (!activePromotionsList.Contains(promo) && !activePromotionsByPromoId.ContainsKey(promo.id) && !IsPromotionCompletedOrExpired(promo.id))
        {
            activePromotionsList.Add(promo);
            if (!activePromotionsByPromoId.ContainsKey(promo.id))
            {
                activePromotionsByPromoId.Add(promo.id, promo);
            }
        }
    }

    private void RemoveActivePromotion(Promotion promo)
    {
        // Acts only when the promotion is in both the list and the map.
        if (activePromotionsList.Contains(promo) && activePromotionsByPromoId.ContainsKey(promo.id))
        {
            if (activePromotionsList.Contains(promo))
                activePromotionsList.Remove(promo);
            if (activePromotionsByPromoId.ContainsKey(promo.id))
                activePromotionsByPromoId.Remove(promo.id);
        }
    }
    
    public void CompletePromotion(string promotionId)
    {
        // The id must be active, or the dictionary indexer throws.
        CompletePromotion(activePromotionsByPromoId[promotionId]);
    }

    public void CompletePromotion(Promotion promo)
    {
        // The count never goes past maxCompleteCount. With a maximum of 2, the first call leaves
        // the promotion active with a count of 1, and the second completes it.
        if (promo.completedCount < promo.maxCompleteCount)
        {
            promo.completedCount++;
        }

        // A maxCompleteCount of 0, which the pearl offer pack keeps because it is never set,
        // completes on the first call without incrementing.
        if (promo.completedCount >= promo.maxCompleteCount)
        {
            // Also completes promotions that have already expired, which then leave the expired
            // list.
            if (activePromotionsByPromoId.ContainsKey(promo.id) || expiredPromotionsIdList.Contains(promo.id))
            {
                promo.status = Promotion.Status.Completed;
                completedPromotionsIdList.Add(promo.id);
                RemoveActivePromotion(promo);
                RemoveExpiredPromotion(promo);
            }
        }
    }

    public void ExpirePromotion(string promotionId)
    {
        if (activePromotionsByPromoId.ContainsKey(promotionId))
        {
            ExpirePromotion(activePromotionsByPromoId[promotionId]);
        }
    }

    public void ExpirePromotion(Promotion promo)
    {
        // Also called from IsPromotionActive and GetSaveGameData when the effective end has
        // passed.
        promo.status = Promotion.Status.Expired;
        expiredPromotionsIdList.Add(promo.id);
        RemoveActivePromotion(promo);
    }

    public void RemoveExpiredPromotion(Promotion promo)
    {
        if (expiredPromotionsIdList.Contains(promo.id))
        {
            // Removes one occurrence of the id.
            expiredPromotionsIdList.Remove(promo.id);
        }
    }

    public void CreateFirstPearlOfferPackPromotion()
    {
        //If no such promotion exists then only create one
        if (!IsPromotionCompletedOrExpired("PEARLOFFERPACK") &&
            !activePromotionsByPromoId.ContainsKey("PEARLOFFERPACK"))
        {
            Promotion promoItem = new Promotion();
            promoItem.id = "PEARLOFFERPACK";
            promoItem.productId = "com.evmevan.crabwar.bundle.pearlvaluepack";
            // endDate MaxValue means it never ends until an expireDate is given.
            promoItem.endDate = DateTime.MaxValue;
            promoItem.expireDate = null;

            AddActivePromotion(promoItem);

            if (!currentPromotionsByProductId.ContainsKey(promoItem.productId))
            {
                currentPromotionsByProductId.Add(promoItem.productId, promoItem);
            }
        }
    }

    public void SetPromotionExpireDate(Promotion promo, DateTime expireDate)
    {
        //Set the expire date only if it is not set yet
        if (!promo.expireDate.HasValue)
        {
            promo.expireDate = expireDate;
        }
    }

    public void SetPearlOfferPackPromotionExpireDate()
    {
        var promoItem = GetPromotionByPromotionId("PEARLOFFERPACK");
        if (!promoItem.expireDate.HasValue)
        {
            // Starts a 72-hour window from the current server time.
            SetPromotionExpireDate(promoItem, TimeManager.Instance.ServerUtcTime.AddHours(72));
        }
    }

    public bool GetIsEvmevanPackPromoActive()
    {
        var promoItem = GetPromotionByProductId("com.evmevan.crabwar.bundle.evmevancrab");
        if (promoItem == null)
        {
            return false;
        }

        // The product-id map can hold promotions that are no longer active, so membership in the
        // active list is checked as well.
        if (activePromotionsList.Contains(promoItem))
        {
            return true;
        }
        return false;
    }

    public bool GetIsVIPPackPromoActive()
    {
        var promoItem = GetPromotionByProductId("com.evmevan.crabwar.subscription.vip");
        if (promoItem == null)
        {
            return false;
        }

        // Same check as above, for the subscription product.
        if (activePromotionsList.Contains(promoItem))
        {
            return true;
        }
        return false;
    }
    
    public string GetSaveGameData()
    {
        PromotionManagerSaveData data = new PromotionManagerSaveData();

        // Promotions that have ended are collected first and expired afterwards, because
        // ExpirePromotion removes them from the list being looped over.
        List<Promotion> toExpireList = null;

        for (int i = 0; i < activePromotionsList.Count; i++)
        {
            DateTime endDate;
            if (activePromotionsList[i].expireDate.HasValue)
            {
                endDate = activePromotionsList[i].expireDate.Value;
            }
            else
            {
                endDate = activePromotionsList[i].endDate;
            }

            // Compared with server time whether or not it is synced.
            if (endDate.CompareTo(TimeManager.Instance.ServerUtcTime) < 0)
            {
                if (toExpireList == null)
                {
                    toExpireList = new List<Promotion>();
                }
                toExpireList.Add(activePromotionsList[i]);

            }
        }
        
        if (toExpireList != null)
        {
            for (int i = 0; i < toExpireList.Count; i++)
            {
                ExpirePromotion(toExpireList[i]);
            }
        }

        data.activePromotions = new List<Promotion>();

        for (int i = 0; i < activePromotionsList.Count; i++)
        {
            // Plain online promotions with no progress are not saved. They are rebuilt from the
            // server or the cache on the next load.
            if (activePromotionsList[i].expireDate.HasValue || !activePromotionsList[i].isOnline || activePromotionsList[i].completedCount > 0)
            {
                //Case for saving first pearl offer pack
                //case for saving promo that not download online Id
                //case for saving promo onlp complete count that not complete but already done some complete action
                data.activePromotions.Add(activePromotionsList[i]);
            }
        }
        // Copied, so later changes to the live lists do not change this snapshot.
        data.completedPromotions = new List<string>(completedPromotionsIdList);
        data.expiredPromotions = new List<string>(expiredPromotionsIdList);

        return JsonConvert.SerializeObject(data);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        // Unlike the power-up loader, this has no try/catch, so malformed data throws to the
        // caller.
        var data = JsonConvert.DeserializeObject<PromotionManagerSaveData>(dataString);

        activePromotionsList = new List<Promotion>();
        // The completed and expired lists are restored before the loop, so AddActivePromotion can
        // filter against them.
        completedPromotionsIdList = new List<string>(data.completedPromotions);
        expiredPromotionsIdList = new List<string>(data.expiredPromotions);
        // The product-id map is not reset, so entries registered before loading stay in it.
        activePromotionsByPromoId = new Dictionary<string, Promotion>();
        for (int i = 0; i < data.activePromotions.Count; i++)
        {
            DateTime endDate;
            if (data.activePromotions[i].expireDate.HasValue)
            {
                //Case for first offer pearl pack
                endDate = data.activePromotions[i].expireDate.Value;
            }
            else
            {
                //Normal promotion
                endDate = data.activePromotions[i].endDate;
            }

            // Saved promotions that ended while the game was closed go straight to the expired
            // list.
            if (endDate.CompareTo(TimeManager.Instance.ServerUtcTime) < 0)
            {
                expiredPromotionsIdList.Add(data.activePromotions[i].id);
            }
            else
            {
                AddActivePromotion(data.activePromotions[i]);

                if (!currentPromotionsByProductId.ContainsKey(data.activePromotions[i].productId))
                {
                    currentPromotionsByProductId.Add(data.activePromotions[i].productId, data.activePromotions[i]);
                }
            }
        }
    }
}
