/*
 * Loads the catalogue once in init. Each parsed item is sorted into the listed, gem, chest and
 * subscription collections, and real-money list prices are gathered to request store products.
 * Purchases branch on isIAP: store items complete in the store's callback, and other items
 * complete only after PayPrice deducts their price. Both CompletePurchase and RestorePurchases
 * deliver through DeliverItemData, which maps each item line to a RewardManager grant, a special
 * power-up activation or a one-off game action, and each of them then saves the game.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The shop catalogue and its purchases. Items come from the text asset Settings/ShopItems:
/// {"vipPackOriginalValueItem": id, "items": [ShopItem fields, plus "kind" (the ShopItem class)
/// and "listed" (shown in the shop tab)]}. Gold and gem prices are taken from the player; real-money
/// items go to the store, whose product prices are fed back through SetIAPProduct. A paid item is
/// delivered, then OnShopItemPurchased and the caller's callback run. The VIP subscription's start
/// and claimed days are saved under "Shop".
/// </summary>
public class ShopManager : MonoSingleton<ShopManager>, ISaveGameDataHandler
{
	private const string CATALOGUE_PATH = "Settings/ShopItems";
	/// <summary>
	/// These item types are granted as plain rewards. DeliverItemData checks this map first, so a
	/// type listed here never reaches the power-up or special cases.
	/// </summary>
	private static readonly Dictionary<ShopItem.ItemType, RewardItemData.RewardType> REWARD_TYPES = new Dictionary<ShopItem.ItemType, RewardItemData.RewardType>
	{
		{ ShopItem.ItemType.Gems, RewardItemData.RewardType.Gem },
		{ ShopItem.ItemType.Crystals, RewardItemData.RewardType.Crystal },
		{ ShopItem.ItemType.Chest, RewardItemData.RewardType.Chest },
		{ ShopItem.ItemType.EventChest, RewardItemData.RewardType.EventChest },
		{ ShopItem.ItemType.AmethystGemFullSet, RewardItemData.RewardType.AmethystCrystalSet },
		{ ShopItem.ItemType.EmeraldGemFullSet, RewardItemData.RewardType.EmeraldCrystalSet },
		{ ShopItem.ItemType.GarnetGemFullSet, RewardItemData.RewardType.GarnetCrystalSet }
	};

	public event Action<ShopItem> OnShopItemPurchased;

	/// <summary>
	/// Holds every item, including those not listed in the shop tab. FindItem searches it, so store
	/// products and restores also resolve unlisted items.
	/// </summary>
	private List<ShopItem> allItems = new List<ShopItem>();

	public List<ShopItem> Items { get; private set; }
	public List<GemShopItem> GemItems { get; private set; }
	public List<ShopItem> ChestItems { get; private set; }
	public SubscriptionShopItem VipPackShopItem { get; private set; }
	public ShopItem VipPackOriginalValueItem { get; private set; }

	protected override void init()
	{
		base.init();
		// The lists are created before the asset check, so they are empty rather than null when
		// the catalogue asset is missing.
		Items = new List<ShopItem>();
		GemItems = new List<GemShopItem>();
		ChestItems = new List<ShopItem>();
		TextAsset catalogueAsset = Resources.Load<TextAsset>(CATALOGUE_PATH);
		if (catalogueAsset == null)
		{
			return;
		}
		JObject catalogue = JObject.Parse(catalogueAsset.text);
		Dictionary<string, double> listedPrices = new Dictionary<string, double>();
		foreach (JObject entry in catalogue["items"])
		{
			// The "kind" string picks the class passed to Type.GetType, and an entry without it
			// becomes a plain ShopItem.
			ShopItem item = (ShopItem)entry.ToObject(Type.GetType((string)entry["kind"] ?? "ShopItem"));
			AssignDelegates(item);
			allItems.Add(item);
			// A missing or false "listed" keeps the item out of Items, though it can still be
			// bought by identifier.
			if ((bool?)entry["listed"] == true)
			{
				Items.Add(item);
			}
			if (item is GemShopItem)
			{
				GemItems.Add((GemShopItem)item);
			}
			if (item.itemType == ShopItem.ItemType.Chest)
			{
				ChestItems.Add(item);
			}
			if (item is SubscriptionShopItem)
			{
				// If the catalogue holds several subscription items, the last one parsed becomes
				// the VIP pack.
				VipPackShopItem = (SubscriptionShopItem)item;
			}
			if (item.isIAP)
			{
				// Indexer assignment means a repeated identifier keeps the last price instead of
				// throwing.
				listedPrices[item.identifier] = item.price;
			}
		}
		// FindItem returns null when this identifier is absent from the items.
		VipPackOriginalValueItem = FindItem((string)catalogue["vipPackOriginalValueItem"]);
		SaveGameSystem.Instance.RegisterSaveGameData("Shop", this);
		// Store prices arrive later in this callback. Products whose id matches no catalogue item
		// are skipped.
		IAPAgent.Instance.requestProducts(listedPrices, products =>
		{
			foreach (IAPProduct product in products)
			{
				ShopItem item = FindItem(product.m_productId);
				if (item != null)
				{
					item.SetIAPProduct(product);
				}
			}
		});
	}

	/// <summary>
	/// Dynamic items take their price or description arguments from the live game.
	/// </summary>
	private void AssignDelegates(ShopItem item)
	{
		if (item is DynamicDescriptionShopItem)
		{
			((DynamicDescriptionShopItem)item).dynamicDescriptionDelegate = () => new object[] { GetDescriptionValue(item.itemType) };
		}
		if (item is DynamicPriceShopItem)
		{
			((DynamicPriceShopItem)item).dynamicPriceDelegate = () => item.itemType == ShopItem.ItemType.RefreshSkills ? MonoSingleton<PowerUpManager>.Instance.CalculateResetCooldownCost() : (double)item.price;
		}
		if (item.itemType == ShopItem.ItemType.EvmevanCrab)
		{
			// The crab item stays purchasable only while its slot is locked, the same check that
			// DeliverItemData makes.
			item.enabledDelegate = () => SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked;
		}
	}

	private string GetDescriptionValue(ShopItem.ItemType itemType)
	{
		switch (itemType)
		{
		case ShopItem.ItemType.MassiveGold:
			return MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.GetDescriptionDynamicValueString();
		case ShopItem.ItemType.PrestigeNoReset:
			return FormulaCalculations.CalculateTotalRelicsAmount(AutoCreatureSystem.Instance.GetTotalLevels(), (int)PlayerSystem.Instance.Progress, MonoSingleton<ArtifactManager>.Instance.ArtifactsCount).ToString();
		}
		// Other item types get an empty description argument.
		return string.Empty;
	}

	public ShopItem FindItem(string identifier)
	{
		// Returns the first item with that identifier, or null when none matches.
		return allItems.Find(item => item.identifier == identifier);
	}

	/// <summary>
	/// The callback runs only for a completed purchase, with the store's {receipt, signature} for a
	/// real-money item and null otherwise. A purchase the player cannot afford, or that the store
	/// refuses, changes nothing.
	/// </summary>
	public void RequestItemPurchase(ShopItem shopItem, string userId, Action<string[]> onPurchased)
	{
		if (shopItem.isIAP)
		{
			IAPAgent.Instance.purchase(shopItem.identifier, (result, receiptValidationData) =>
			{
				// Any result other than SUCCESS ends here without delivery or a callback. The
				// paying flag is set before delivery.
				if (result == IAPResult.SUCCESS)
				{
					PlayerSystem.Instance.IsPayingUser = true;
					CompletePurchase(shopItem, receiptValidationData, onPurchased);
				}
			});
		}
		else if (PayPrice(shopItem))
		{
			CompletePurchase(shopItem, null, onPurchased);
		}
	}

	private bool PayPrice(ShopItem shopItem)
	{
		if (shopItem.currency == ShopItem.CurrencyType.Gem)
		{
			// Convert.ToInt32 rounds a fractional price to the nearest integer before comparing.
			int gems = Convert.ToInt32(shopItem.Price);
			if ((int)PlayerSystem.Instance.Gems < gems)
			{
				return false;
			}
			// Both the real and the displayed gem totals are lowered at once.
			PlayerSystem.Instance.AddGems(-gems);
			PlayerSystem.Instance.AddDisplayedGems(-gems);
		}
		else if (shopItem.currency == ShopItem.CurrencyType.Gold)
		{
			BigNumber gold = (BigNumber)shopItem.Price;
			if (PlayerSystem.Instance.Gold.ToBigNumber() < gold)
			{
				return false;
			}
			PlayerSystem.Instance.AddGold(-gold);
			PlayerSystem.Instance.AddDisplayedGold(-gold);
		}
		// Any other currency deducts nothing and counts as paid.
		return true;
	}

	private void CompletePurchase(ShopItem shopItem, string[] receiptValidationData, Action<string[]> onPurchased)
	{
		// The order is delivery, then the event, then the caller's callback, then a save.
		DeliverItem(shopItem);
		if (OnShopItemPurchased != null)
		{
			OnShopItemPurchased(shopItem);
		}
		if (onPurchased != null)
		{
			onPurchased(receiptValidationData);
		}
		MonoSingleton<GameManager>.Instance.SaveGame(true);
	}

	/// <summary>
	/// Delivers the store's record of bought non-consumable items again, then runs the callback.
	/// </summary>
	public void RestorePurchases(Action onRestored)
	{
		IAPAgent.Instance.restorePurchases(productIds =>
		{
			foreach (string productId in productIds)
			{
				ShopItem item = FindItem(productId);
				// Consumables and unknown product ids are skipped, so each restore delivers every
				// owned non-consumable again.
				if (item != null && !item.isConsumable)
				{
					DeliverItem(item);
				}
			}
			MonoSingleton<GameManager>.Instance.SaveGame(true);
			if (onRestored != null)
			{
				onRestored();
			}
		});
	}

	private void DeliverItem(ShopItem shopItem)
	{
		DeliverItemData(shopItem, shopItem.GetItemData());
	}

	/// <summary>
	/// Gives the items as the shop item's purchase would, e.g. the VIP pack's claimed days.
	/// </summary>
	public void DeliverItemData(ShopItem shopItem, ShopItem.ItemData[] items)
	{
		PowerUpManager powerUpManager = MonoSingleton<PowerUpManager>.Instance;
		foreach (ShopItem.ItemData itemData in items)
		{
			RewardItemData.RewardType rewardType;
			// Checks run in order: the reward map, then the special power-ups, then the remaining
			// switch. For example, a Gems line with quantity 100 becomes a RewardManager Gem grant
			// of 100 and skips the rest.
			if (REWARD_TYPES.TryGetValue(itemData.itemType, out rewardType))
			{
				GiveReward(rewardType, itemData.quantity);
				continue;
			}
			// A type with no arm here gives null and falls through to the switch below.
			PowerUp specialPowerUp = itemData.itemType switch
			{
				ShopItem.ItemType.MassiveGold => powerUpManager.massiveGoldSpecialPowerUp,
				ShopItem.ItemType.RefreshSkills => powerUpManager.refreshSkillSpecialPowerUp,
				ShopItem.ItemType.InstantKill => powerUpManager.instantKillSpecialPowerUp,
				ShopItem.ItemType.AutoTap => powerUpManager.autoTapSpecialPowerUp,
				ShopItem.ItemType.UltimateGoldBoost => powerUpManager.monsterGoldBoostSpecialPowerUp,
				_ => null
			};
			if (specialPowerUp != null)
			{
				specialPowerUp.Activate();
				continue;
			}
			switch (itemData.itemType)
			{
			case ShopItem.ItemType.GemCrystalBundle:
				GiveReward(RewardItemData.RewardType.Gem, itemData.quantity);
				// The crystal count comes from the bundle's quantity2, so the shop item must be a
				// GemCrystalBundleShopItem.
				GiveReward(RewardItemData.RewardType.Crystal, ((GemCrystalBundleShopItem)shopItem).quantity2);
				break;
			case ShopItem.ItemType.AllPowers:
				powerUpManager.StackableActivateAllPowerUps();
				break;
			case ShopItem.ItemType.PrestigeNoReset:
				MonoSingleton<GameManager>.Instance.Prestige(false);
				break;
			case ShopItem.ItemType.Charge:
				MonoSingleton<GameManager>.Instance.SuperCharge();
				break;
			case ShopItem.ItemType.EvmevanCrab:
				// The lock check stops a repeated delivery, such as a restore, from unlocking the
				// slot again.
				if (SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked)
				{
					SpecialCreatureSystem.Instance.UnlockCreatureSlot(SpecialCreatureSystem.CreatureType.EvmevanCrab);
				}
				break;
			case ShopItem.ItemType.VipSubscription:
				((SubscriptionShopItem)shopItem).Activate(MonoSingleton<TimeManager>.Instance.ServerUtcTime);
				break;
			}
		}
	}

	private void GiveReward(RewardItemData.RewardType type, int amount)
	{
		// A temporary RewardItemData is built for each grant so RewardManager can apply its usual
		// switch.
		RewardItemData reward = ScriptableObject.CreateInstance<RewardItemData>();
		reward.type = type;
		reward.amount = amount;
		MonoSingleton<RewardManager>.Instance.GiveReward(reward);
	}

	public string GetSaveGameData()
	{
		// Only the VIP start date and claimed days are saved; the rest of the catalogue is
		// reloaded from the asset.
		return JsonConvert.SerializeObject(new ShopManagerSaveData
		{
			VipStartDate = VipPackShopItem.startDate,
			VipCollectedDays = VipPackShopItem.collectedDays
		});
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		// Loading overwrites the VIP pack fields on the item that init found.
		ShopManagerSaveData shopManagerSaveData = JsonConvert.DeserializeObject<ShopManagerSaveData>(dataString);
		VipPackShopItem.startDate = shopManagerSaveData.VipStartDate;
		VipPackShopItem.collectedDays = shopManagerSaveData.VipCollectedDays;
	}
}
