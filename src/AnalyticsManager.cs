using System.Collections.Generic;
using GameAnalyticsSDK;

public class AnalyticsManager : MonoSingleton<AnalyticsManager>, ISaveGameDataHandler
{
    public enum ResourceFlowType
    {
        Source,
        Sink
    }

    private List<string> uniqueDesignEvents = new List<string>();

    /// <summary>
    /// Each call adds another purchase handler, so calling it twice counts every purchase twice.
    /// </summary>
    public void Load()
	{
        MonoSingleton<ShopManager>.Instance.OnShopItemPurchased += ShopItemPurchasedHandler;
        SaveGameSystem.Instance.RegisterSaveGameData("Analytics", this);
	}

    /// <summary>
    /// Only priced items are counted. Perk items bump their statistics, and gem quantities are
    /// summed into one Pearl source event.
    /// </summary>
    private void ShopItemPurchasedHandler(ShopItem shopItem)
    {
        bool isGem = false;
        bool isFirstPurchase = false;
        ShopItem.ItemData[] itemDataArray = shopItem.GetItemData();

        if (shopItem.Price > 0)
        {
            // Must run before the loop below updates the statistics, or the current purchase would
            // already count as a previous one.
            isFirstPurchase = CheckIsFirstPurchase();

            int pearlCount = 0;
            for (int i = 0; i < itemDataArray.Length; i++)
            {
                switch (itemDataArray[i].itemType)
                {
                    case ShopItem.ItemType.MassiveGold:
                        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenRayBought, 1);
                        break;
                    case ShopItem.ItemType.RefreshSkills:
                        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedTemporalFluxBought, 1);
                        break;
                    case ShopItem.ItemType.InstantKill:
                        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedKillerCrabBought, 1);
                        break;
                    case ShopItem.ItemType.AutoTap:
                        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedTapperCrabBought, 1);
                        break;
                    case ShopItem.ItemType.Gems:
                        pearlCount += (int)itemDataArray[i].quantity;
                        break;
                }
            }

            if (pearlCount > 0)
            {
                SendResourceEvent(ResourceFlowType.Source, "Pearl", pearlCount, shopItem.analyticsItemType, shopItem.analyticsItemId);
            }

            if (shopItem.currency == ShopItem.CurrencyType.Gem)
            {
                SendResourceEvent(ResourceFlowType.Sink, "Pearl", System.Convert.ToSingle(shopItem.Price), shopItem.analyticsItemType, shopItem.analyticsItemId);
                isGem = true;
            }
            else
            {
                isGem = false;
            }

            // "First" here means no perk item bought before. Earlier gem bundles are not
            // considered.
            if (isGem && isFirstPurchase)
            {
                int progress = (int)PlayerSystem.Instance.Progress;
                // Buckets of 100 m. Progress 245 gives 300 and 201, so "201-300m". Progress 300
                // gives "301-400m", and 50 gives "001-100m".
                int maxGroup = ((progress / 100) + 1) * 100; // 300, 400 ...
                int minGroup = (maxGroup) - 99; // 201, 301 ...

                string designEvent;

                // Progress 950 still gives "901-1000m". Progress 1000 or more gives ">1000m".
                if (maxGroup > 1000)
                {
                    designEvent = ">1000m";
                }
                else
                {
                    designEvent = string.Format("{0:000}-{1:000}m", minGroup, maxGroup);
                }

                if (!PlayerSystem.Instance.IsCheater)
                {
                    // Checks for cheaters here because this call bypasses SendDesignEvent.
                    GameAnalytics.NewDesignEvent("Perks:FirstPurchase:" + designEvent);
                }
            }
        }
    }

    private bool CheckIsFirstPurchase()
    {
        if (MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenRayBought) > 0)
        {
            return false;
        }
        if (MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedTemporalFluxBought) > 0)
        {
            return false;
        }
        if (MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedKillerCrabBought) > 0)
        {
            return false;
        }
        if (MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedTapperCrabBought) > 0)
        {
            return false;
        }

        return true;
    }

    public static void SendBusinessEvent(ShopItem shopItem, string[] receiptValidationData, string cartType, string itemType)
    {
        // price ( int ) The price of the item in cents ( ex: 1.09 usd = 109 cents ) 
        int price = System.Convert.ToInt32(System.Math.Round(shopItem.Price * 100, System.MidpointRounding.AwayFromZero));

        // Without receipt data no business event is sent. Otherwise the array must hold the
        // receipt at 0 and the signature at 1.
        if (receiptValidationData == null)
        {
            return;
        }
        
        GameAnalytics.NewBusinessEventGooglePlay(shopItem.CurrencyCode, // currency
                                                    price, // amount
                                                    itemType,			// itemType
                                                    shopItem.shortKey, // itemId
                                                    cartType,			// cartType
                                                    receiptValidationData[0], // receipt
                                                    receiptValidationData[1]); // signature
    }

    /// <summary>
    /// Like every Send helper here, this drops the event entirely for cheaters.
    /// </summary>
    public static void SendResourceEvent(ResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
    {
        if (PlayerSystem.Instance.IsCheater)
        {
            return;
        }
        
        // Source is only a default. Both enum values are mapped explicitly.
        GAResourceFlowType gameAnalyticsFlowType = GAResourceFlowType.Source;
        switch (flowType)
        {
            case ResourceFlowType.Source:
                gameAnalyticsFlowType = GAResourceFlowType.Source;
                break;
            case ResourceFlowType.Sink:
                gameAnalyticsFlowType = GAResourceFlowType.Sink;
                break;
        }

        GameAnalytics.NewResourceEvent(gameAnalyticsFlowType, currency, amount, itemType, itemId);
    }

    public static void SendProgressionEvent()
    {
        if (PlayerSystem.Instance.IsCheater)
        {
            return;
        }
    }
    public static void SendDesignEvent(string eventName)
    {
        if (PlayerSystem.Instance.IsCheater)
        {
            return;
        }

        GameAnalytics.NewDesignEvent(eventName);
    }

    public static void SendDesignEvent(string eventName, float eventValue)
    {
        if (PlayerSystem.Instance.IsCheater)
        {
            return;
        }

        GameAnalytics.NewDesignEvent(eventName, eventValue);
    }

    /// <summary>
    /// Deduplicates by uniqueIdentifier, not by eventName, and the list is saved, so each
    /// identifier fires once across sessions. A cheater's event is not recorded, so it can still
    /// fire later.
    /// </summary>
    public static void SendUniqueDesignEvent(string uniqueIdentifier, string eventName)
    {
        if (PlayerSystem.Instance.IsCheater)
        {
            return;
        }

        if (MonoSingleton<AnalyticsManager>.Instance.uniqueDesignEvents.Contains(uniqueIdentifier))
        {
            return;
        }

        GameAnalytics.NewDesignEvent(eventName);

        MonoSingleton<AnalyticsManager>.Instance.uniqueDesignEvents.Add(uniqueIdentifier);
    }

    public string GetSaveGameData()
    {
        AnalyticsManagerSaveData saveData = new AnalyticsManagerSaveData();
        saveData.Unique = new List<string>(this.uniqueDesignEvents);

        return Newtonsoft.Json.JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        AnalyticsManagerSaveData saveData = Newtonsoft.Json.JsonConvert.DeserializeObject<AnalyticsManagerSaveData>(dataString);

        // A save without the Unique list leaves the current list as it is.
        if (saveData.Unique != null)
        {
            this.uniqueDesignEvents.Clear();
            this.uniqueDesignEvents.AddRange(saveData.Unique);
        }
    }
}
