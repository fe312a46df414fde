/*
 * Describes one shop offer: its localized name and description, its price in gold, gems or real
 * money, and the rewards it grants. Subclasses override the name, description, price or reward
 * list. GetQuantityByItemType always goes through the virtual GetItemData, so it sums over
 * whatever list a subclass supplies. For real-money items, SetIAPProduct copies the store's price
 * data into the item and raises OnUpdated. SubscriptionShopItem hands out its daily rewards in
 * order and counts how many days have been collected.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class ShopItem
{
	public enum CurrencyType
	{
		Gold, // Core Currency
		Gem, // Hard Cash
		RealMoney // Real Money Currency
	}
	public enum ItemType
	{
		None,
		MassiveGold,
		RefreshSkills,
		InstantKill,
		AutoTap,
		Gems,
		UltimateGoldBoost,
		Crystals,
		PrestigeNoReset,
		Charge,
		Bundle,
		GemCrystalBundle,
		AllPowers,
		EvmevanCrab,
		GarnetGemFullSet,
		VipSubscription,
		Chest,
		AmethystGemFullSet,
		EmeraldGemFullSet,
		EventChest
	}

	/// <summary>
	/// Pairs a reward type with an amount; quantity is an ObscuredInt, so Anti-Cheat Toolkit keeps
	/// the value masked in memory.
	/// </summary>
	public struct ItemData
	{
		public ShopItem.ItemType itemType;
		public ObscuredInt quantity;
	}

	public bool IsInit { get { return isInit; } }

	private const string LOCALIZATION_SHEET_NAME = "Shop";

	public event Action OnUpdated;

	public string identifier;
	public string shortKey;
	public string spriteName;
	public bool isConsumable;
	public bool isIAP;
	// If it's not IAP, currency will be in this.currency
	public CurrencyType currency;
	// If it's not IAP, price will be in this.price
	public ObscuredDouble price;
	public string currencyCode;
	public string formattedPrice;
	// Optional
	public string specialPriceText;
	public ItemType itemType;
	// if it's basic item type
	public ObscuredInt quantity;
	// or if it's more than 1 rewards.
	public ShopItem.ItemData itemData;
	public Func<bool> enabledDelegate;
	public string analyticsItemType; // Optional When you want to distinguish event with itemType
	public string analyticsItemId;

	private bool isInit = false;

	/// <summary>
	/// Looks up "&lt;shortKey&gt;_name" in the Shop localization sheet; for example, shortKey
	/// "gem1" reads the key "gem1_name".
	/// </summary>
	public virtual string Name
	{
		get
		{
			var key = string.Format("{0}_{1}", shortKey, "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public virtual string Description
	{
		get
		{
			var key = string.Format("{0}_{1}", shortKey, "desc");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public virtual string CurrencyCode
	{
		get
		{
			return currencyCode;
		}
	}

	public virtual double Price
	{
		get
		{
			return price;
		}
	}

	/// <summary>
	/// Falls back when no store string is set: IAP items show "..." until SetIAPProduct fills
	/// formattedPrice, and currency items show Price rounded to a whole number, so 1250.6 shows as
	/// "1251".
	/// </summary>
	public virtual string FormattedPrice
	{
		get
		{
			if (string.IsNullOrEmpty(formattedPrice))
			{
				if (isIAP)
				{
					return "...";
				}
				else
				{
					return Price.ToString("0");
				}
			}
			else
			{
				return formattedPrice;
			}
		}
	}

	public virtual string SpecialPriceText
	{
		get
		{
			if (string.IsNullOrEmpty(specialPriceText))
			{
				return FormattedPrice;
			}
			else
			{
				return specialPriceText;
			}
		}
	}

	/// <summary>
	/// Overwrites formattedPrice, price and currencyCode with the store values, sets IsInit, and
	/// only then notifies OnUpdated listeners, so handlers already see the new price.
	/// </summary>
	public void SetIAPProduct(IAPProduct product)
	{
		formattedPrice = product.m_formattedPrice;
		price = (ObscuredDouble)product.m_currencyAmount;
		currencyCode = product.m_currencyCode;
		isInit = true;

		if (OnUpdated != null)
		{
			OnUpdated();
		}
	}

	/// <summary>
	/// Base items grant only itemData; the separate quantity field is not part of this list.
	/// </summary>
	public virtual ShopItem.ItemData[] GetItemData()
	{
		return new ItemData[] { itemData };
	}

	/// <summary>
	/// Adds up every entry whose type matches, so duplicate types count together: entries Gems 50
	/// and Gems 30 give 80, and no match gives 0.
	/// </summary>
	public virtual int GetQuantityByItemType(ShopItem.ItemType itemType)
	{
		var datas = GetItemData();
		var quantity = 0;
		for (int i = 0; i < datas.Length; i++)
		{
			if (datas[i].itemType == itemType)
			{
				quantity += datas[i].quantity;
			}
		}
		return quantity;
	}
}

public class GemShopItem : ShopItem
{
	/// <summary>
	/// The localized name is a format string whose {0} is replaced with quantity.
	/// </summary>
	public override string Name
	{
		get
		{
			return string.Format(base.Name, quantity);
		}
	}

	public override string Description
	{
		get
		{
			return string.Format(base.Description, quantity);
		}
	}
}

public class DynamicDescriptionShopItem : ShopItem
{
	/// <summary>
	/// Its result becomes the arguments of the description format string, so it must be set before
	/// Description is read.
	/// </summary>
	public Func<object[]> dynamicDescriptionDelegate;

	public override string Description
	{
		get
		{
			return string.Format(base.Description, dynamicDescriptionDelegate());
		}
	}
}

public class DynamicPriceShopItem : ShopItem
{
	public Func<double> dynamicPriceDelegate;

	/// <summary>
	/// Replaces the stored price; FormattedPrice and SpecialPriceText pick this up because they
	/// read Price.
	/// </summary>
	public override double Price
	{
		get
		{
			return dynamicPriceDelegate();
		}
	}
}
public class BundleShopItem : ShopItem
{
	public ItemType[] bundledItemTypes;
	public int[] bundledItemQuantity;
	public ShopItem.ItemData[] bundledItemData;

	public override ShopItem.ItemData[] GetItemData()
	{
		return bundledItemData;
	}
}
public class GemCrystalBundleShopItem : ShopItem
{
	public int quantity2;

	public override string Name
	{
		get
		{
			return string.Format(base.Name, quantity);
		}
	}

	public override string Description
	{
		get
		{
			return string.Format(base.Description, quantity);
		}
	}
}
public class SubscriptionShopItem : ShopItem
{
    public ItemData[] dailyItems;
    public DateTime? startDate;
    public ObscuredInt collectedDays = 0;

    public bool IsActive
    {
        get { return startDate.HasValue; }
    }

    public void Activate(DateTime startDate)
    {
        this.startDate = startDate;
        this.collectedDays = 0;
    }

    /// <summary>
    /// Returns the next days rewards starting at collectedDays. With 7 daily items and 5 collected,
    /// Claim(2) returns entries 5 and 6; the count then reaches 7, which clears startDate and the
    /// counter, so IsActive turns false. Asking past the end (5 collected, Claim(3)) returns an
    /// empty array and changes nothing.
    /// </summary>
    public ItemData[] Claim(int days)
    {
        ItemData[] claimItems = new ItemData[0];
        if (collectedDays + days <= dailyItems.Length)
        {
            claimItems = new ItemData[days];
            for (int i = 0; i < days; i++)
            {
                claimItems[i] = dailyItems[collectedDays + i];
            }

            collectedDays += days;
            if (collectedDays >= dailyItems.Length)
            {
                // Reset
                startDate = null;
                collectedDays = 0;
            }
        }

        return claimItems;
    }
}
