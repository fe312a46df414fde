/*
 * Checks purchases and rewards through the managers rather than the shop screen: a gem item is
 * paid, delivered and reported through OnShopItemPurchased, a real-money item goes through only
 * while IAPAgent.paidForTests is set, and the reward manager gives a plain reward and a follow
 * reward that pays once. Each test starts a fresh game holding 100 gems.
 */
using System;
using UnityEngine;
using Xunit;

public class ShopRewardTests
{
	public ShopRewardTests()
	{
		TestGame.Fresh();
		PlayerSystem.Instance.AddGems(100);
	}

	/// <summary>
	/// Builds an item priced in gems, or in real money when isIAP is set.
	/// </summary>
	static ShopItem Item(bool isIAP, ShopItem.ItemType type, int quantity, double price)
	{
		return new ShopItem { identifier = "test.item", isIAP = isIAP, currency = isIAP ? ShopItem.CurrencyType.RealMoney : ShopItem.CurrencyType.Gem, price = price, itemData = new ShopItem.ItemData { itemType = type, quantity = quantity } };
	}

	[Fact]
	public void GemItemIsPaidDeliveredAndReported()
	{
		ShopItem purchased = null;
		bool called = false;
		MonoSingleton<ShopManager>.Instance.OnShopItemPurchased += item => purchased = item;
		ShopItem chests = Item(false, ShopItem.ItemType.Chest, 2, 30);
		// A gem purchase calls back with a null receipt.
		MonoSingleton<ShopManager>.Instance.RequestItemPurchase(chests, "user", receipt => called = receipt == null);
		Assert.True(called);
		Assert.Same(chests, purchased);
		// 100 gems less the price of 30 leave 70, and the two chests are added unopened.
		Assert.Equal(70, (int)PlayerSystem.Instance.Gems);
		Assert.Equal(2, MonoSingleton<CoopManager>.Instance.UnopenedChests);

		called = false;
		// A price of 71 is one more than the 70 held, so the purchase is refused without a
		// callback and no gems are taken.
		MonoSingleton<ShopManager>.Instance.RequestItemPurchase(Item(false, ShopItem.ItemType.Chest, 2, 71), "user", receipt => called = true);
		Assert.False(called);
		Assert.Equal(70, (int)PlayerSystem.Instance.Gems);
	}

	[Fact]
	public void RealMoneyItemIsRefusedByTheStoreUnlessATestPays()
	{
		string[] receipt = null;
		ShopItem gems = Item(true, ShopItem.ItemType.Gems, 50, 0.99);
		MonoSingleton<ShopManager>.Instance.RequestItemPurchase(gems, "user", data => receipt = data);
		Player.RunFrames(2);
		// Without the flag the store refuses the payment: no receipt comes back and no gems are
		// added.
		Assert.Null(receipt);
		Assert.Equal(100, (int)PlayerSystem.Instance.Gems);

		IAPAgent.paidForTests = true;
		try
		{
			MonoSingleton<ShopManager>.Instance.RequestItemPurchase(gems, "user", data => receipt = data);
			Player.RunFrames(2);
		}
		finally
		{
			// Cleared in finally so the tests after this one do not inherit a paying store.
			IAPAgent.paidForTests = false;
		}
		// The paid receipt holds two strings, and the 50 gems bring the total to 150.
		Assert.Equal(2, receipt.Length);
		Assert.Equal(150, (int)PlayerSystem.Instance.Gems);
		Assert.True(PlayerSystem.Instance.IsPayingUser);
	}

	[Fact]
	public void RewardManagerGivesRewardAndFollowRewardOnlyOnce()
	{
		RewardItemData reward = ScriptableObject.CreateInstance<RewardItemData>();
		reward.type = RewardItemData.RewardType.Gem;
		reward.amount = 5;
		RewardData given = MonoSingleton<RewardManager>.Instance.GiveReward(reward);
		Assert.Equal(RewardItemData.RewardType.Gem, given.type);
		Assert.Equal(5, given.amount);
		Assert.Equal(105, (int)PlayerSystem.Instance.Gems);

		Assert.True(MonoSingleton<RewardManager>.Instance.GiveTwitterReward());
		// The follow reward pays only on the first call.
		Assert.False(MonoSingleton<RewardManager>.Instance.GiveTwitterReward());
		Assert.Equal(105 + MonoSingleton<RewardManager>.Instance.FollowReward.GetRewardAmount(), (int)PlayerSystem.Instance.Gems);
		Assert.True(MonoSingleton<RewardManager>.Instance.IsFollowTwitterRewarded);
		Assert.False(MonoSingleton<RewardManager>.Instance.IsFollowFacebookRewarded);
	}
}
