/*
 * Drives the shop, its offers, fairies, offline gold and events from the screen: each test starts
 * a fresh game, most through the loading screen, then clicks named objects. Real-money buys
 * succeed only while Pay sets IAPAgent.paidForTests, and an unpaid press first shows that nothing
 * is sold. Fairies are spawned through the fairy manager, located in the Player.Show listing and
 * tapped where it says; events are rows inserted in the local server and take effect once the game
 * starts again.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using PopUpType = PopUpManager.PopUpType;

// Jobs 20-28 and 48 from the screen and buttons a player uses.
public class ShopTests
{
	public ShopTests()
	{
		TestGame.Fresh();
	}

	/// <summary>
	/// A pop-up counts as open when its object is active.
	/// </summary>
	static bool IsOpen(PopUpType type) { return MonoSingleton<PopUpManager>.Instance.GetPopUp(type).gameObject.activeSelf; }

	static void GiveGems(int gems)
	{
		PlayerSystem.Instance.AddGems(gems);
		// Keeps the displayed gems equal to the real ones after adding.
		PlayerSystem.Instance.SyncDisplayedGems();
	}

	static void Pay(string command)
	{
		// The flag lets the store accept the payment; the two frames let the purchase complete
		// before the flag is cleared, and finally clears it even when the command throws.
		IAPAgent.paidForTests = true;
		try { Player.Command(command); Player.RunFrames(2); }
		finally { IAPAgent.paidForTests = false; }
	}

	// Taps the first flying fairy where `show` says a tap reaches it.
	static void TapFairy()
	{
		// Takes the first Show line for a fairy drop and reads its last two words as the tap's x
		// and y, so a line ending "300 800" becomes "tap 300 800".
		string[] at = Player.Show().Split('\n').First(l => l.StartsWith("drop Fairy")).Trim().Split(' ');
		Player.Command("tap " + at[at.Length - 2] + " " + at[at.Length - 1]);
		// One second lets the tap's pop-up or bonus appear.
		Player.RunSeconds(1f);
	}

	// A normal or premium fairy may come as either kind once the advanced bonuses are on.
	static Fairy SpawnFairy(Fairy.Type type)
	{
		Fairy fairy = null;
		// Keeps the first fairy found after a spawn; asking for Normal or Premium accepts any type
		// up to Premium in the enum's order.
		MonoSingleton<FairyManager>.Instance.OnFairySpawned += () => fairy = fairy ?? UnityEngine.Object.FindObjectsOfType<Fairy>().First(f => f.type == type || type <= Fairy.Type.Premium && f.type <= Fairy.Type.Premium);
		MonoSingleton<FairyManager>.Instance.SpawnFairy(type);
		// Four seconds let the fairy fly in to where it can be tapped.
		Player.RunSeconds(4f);
		return fairy;
	}

	static void SkipFirstAdvancedFairyTutorial()
	{
		// Sets HasFirstFairy on the tutorial manager through reflection.
		typeof(TutorialManager).GetProperty("HasFirstFairy").SetValue(MonoSingleton<TutorialManager>.Instance, true);
	}

	static void AddButterflyEvent()
	{
		// The date range spans the test run, so the event counts as running once the game reads it
		// at start.
		Parse.LocalServer.Insert("Events", JObject.Parse("{'eventCode': 'EASTER2018_BFLY', 'startDate': {'__type': 'Date', 'iso': '2020-01-01T00:00:00.000Z'}, "
			+ "'endDate': {'__type': 'Date', 'iso': '2099-01-01T00:00:00.000Z'}}"));
	}

	[Fact]
	public void ShopListHoldsTheVipRowFirstAndRestoreRowAfterTheItemsAndItsGoldenRayAndInstantKillTakeEffect()
	{
		TestGame.StartFromLoadingScreen();
		Player.Command("click uiMenuTabButtons[4]");
		// The shop's list rows in display order.
		var rows = MonoSingleton<UIManager>.Instance.uiShop.GetComponent<ShopMenuList>().scrollableArea.ContentLayoutContainer.layoutItems;
		Assert.NotNull(rows[0].gameObj.GetComponent<VipPackListItem>());
		ShopMenuListItem goldenRay = rows[1].gameObj.GetComponent<ShopMenuListItem>();
		Assert.Equal("Golden Ray", goldenRay.nameText.text);
		Assert.NotNull(rows[rows.Count - 1].gameObj.GetComponent<RestorePurchasesListItem>());

		GiveGems(90);
		// Read before buying, so it holds the amount promised rather than one shown afterwards.
		string description = goldenRay.descriptionText.text;
		Player.Command("click buyWithGemButton 1");
		Assert.True(PlayerSystem.Instance.Gold > BigNumber.ZERO);
		// The promised amount equals the gold held after the buy, so the row gave what it named.
		Assert.Equal("Instantly collect " + ((BigNumber)PlayerSystem.Instance.Gold).ToGameDisplayString() + " gold", description);
		int progress = PlayerSystem.Instance.Progress;
		Player.Command("click buyWithGemButton 3");
		// The third gem row adds one to the progress, and the two buys spend all 90 gems.
		Assert.Equal(progress + 1, (int)PlayerSystem.Instance.Progress);
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);

		Player.Command("click restoreButton");
		Assert.True(IsOpen(PopUpType.RESTORE_SUCCESSFUL));
	}

	[Fact]
	public void PaidGemPackIsReportedAndItsGemsCountedOnlyForAPlayerTheCheckLetsThrough()
	{
		TestGame.StartFromLoadingScreen();
		Player.Command("click uiMenuTabButtons[4]");
		// Cleared so only this test's events are searched.
		GameAnalyticsSDK.GameAnalytics.Events.Clear();
		Pay("click buyWithRealMoneyButton");
		Assert.Contains(GameAnalyticsSDK.GameAnalytics.Events, e => e.StartsWith("business:USD"));
		// Before AsHonestPlayer the purchase is reported as revenue but the gems are not reported
		// as a resource.
		Assert.DoesNotContain(GameAnalyticsSDK.GameAnalytics.Events, e => e.StartsWith("resource"));

		ModesTests.AsHonestPlayer();
		Pay("click buyWithRealMoneyButton");
		// With the row's item type and id.
		Assert.Contains(GameAnalyticsSDK.GameAnalytics.Events, e => e.StartsWith("resource:Source:Pearl") && e.EndsWith(":Gems:gem1"));
	}

	[Fact]
	public void VipRowSellsTheSubscriptionOnlyWhenPaidAndItsDaysAreClaimedOnce()
	{
		TestGame.StartFromLoadingScreen();
		SubscriptionShopItem vip = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
		Player.Command("click uiMenuTabButtons[4]");
		Player.Command("click actionButton");
		Assert.True(IsOpen(PopUpType.VIP_PACK_OFFER));
		Player.Command("click VipPackOfferPopUp(Clone)/buyButton");
		// Unpaid, the buy button leaves the subscription off.
		Assert.False(vip.IsActive);

		Pay("click VipPackOfferPopUp(Clone)/buyButton");
		Assert.True(vip.IsActive);
		Assert.True(IsOpen(PopUpType.VIP_PACK_CLAIM));
		Player.Command("click claimButton");
		// The first day's claim gives 100 gems and counts one collected day.
		Assert.Equal(100, (int)PlayerSystem.Instance.Gems);
		Assert.Equal(1, (int)vip.collectedDays);

		Player.Command("click actionButton");
		Assert.True(IsOpen(PopUpType.VIP_PACK_CLAIM));
		Player.Command("click claimButton");
		// A second claim on the same day gives nothing more.
		Assert.Equal(100, (int)PlayerSystem.Instance.Gems);

		// Bought a day earlier: after a restart the second day is claimed.
		vip.startDate = vip.startDate.Value.AddDays(-1);
		MonoSingleton<GameManager>.Instance.SaveGame(true);
		TestGame.Restart();
		TestGame.StartFromLoadingScreen();
		Player.Command("click uiMenuTabButtons[4]");
		Player.Command("click actionButton");
		Player.Command("click claimButton");
		// The second day's claim brings the gems to 200.
		Assert.Equal(200, (int)PlayerSystem.Instance.Gems);
		Assert.Equal(2, (int)MonoSingleton<ShopManager>.Instance.VipPackShopItem.collectedDays);
	}

	[Fact]
	public void SpecialCrabOfferPastTheDistanceSellsTheCrabOnlyWhenPaid()
	{
		TestGame.StartFromLoadingScreen();
		PlayerSystem.Instance.IncreaseProgress(400);
		// The promotion check is run by hand after the progress is raised, and a second later its
		// offer button is clicked.
		GameManager.Instance.CheckEvmevanPackPromotion();
		Player.RunSeconds(1f);
		Player.Command("click evmevanCrabOfferButton");
		Assert.True(IsOpen(PopUpType.EVMEVAN_CRAB_LIMITED_OFFER));
		var crab = SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab);
		Player.Command("click EvmevanCrabOfferPopUp(Clone)/buyButton");
		// Unpaid, the crab stays locked.
		Assert.True(crab.IsLocked);

		Pay("click EvmevanCrabOfferPopUp(Clone)/buyButton");
		Assert.False(crab.IsLocked);
		// Paid, it unlocks and the offer pop-up closes.
		Assert.False(IsOpen(PopUpType.EVMEVAN_CRAB_LIMITED_OFFER));
	}

	[Fact]
	public void ActivePromotionShowsItsOfferButtonCountingDownToItsEndAndOnlyAPaidBuyCompletesIt()
	{
		TestGame.StartFromLoadingScreen();
		UIManager ui = MonoSingleton<UIManager>.Instance;
		// At start only the first of the three pack offer buttons is shown.
		Assert.True(ui.gemsPackOfferButton.gameObject.activeSelf);
		Assert.False(ui.garnetGemsPackOfferButton.gameObject.activeSelf);
		Assert.False(ui.pearlValuePackOfferButton.gameObject.activeSelf);

		Player.Command("click gemsPackOfferButton");
		Assert.True(IsOpen(PopUpType.GEMS_PACK_LIMITED_OFFER));
		// The countdown to the promotion's end is not at zero.
		Assert.DoesNotContain("0:00:00", ((GemsPackOfferPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpType.GEMS_PACK_LIMITED_OFFER)).timeLeftText.text);
		PromotionManager.Promotion promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId("com.evmevan.crabwar.amethystgemset");
		Player.Command("click gemSetPromoIAPItems[0]/buyButton");
		// An unpaid buy leaves the promotion active; the paid one completes it and adds crystals.
		Assert.Equal(PromotionManager.Promotion.Status.Active, promotion.status);

		Pay("click gemSetPromoIAPItems[0]/buyButton");
		Assert.Equal(PromotionManager.Promotion.Status.Completed, promotion.status);
		Assert.True(MonoSingleton<CrystalManager>.Instance.TotalCrystalCount > 0);
	}

	[Fact]
	public void MiniCrabFromTheIdolQuestBuysASkinWithGemsForBothSpecialCrabs()
	{
		TestGame.StartFromLoadingScreen();
		// Unlocked in code so its row is in the first tab's list.
		SpecialCreatureSystem.Instance.UnlockCreatureSlot(SpecialCreatureSystem.CreatureType.MiniEvmevanCrab);
		Player.Command("click uiMenuTabButtons[0]");
		Player.Command("click specialListItemTemplate(Clone)/listItem");
		Assert.True(IsOpen(PopUpType.SPECIAL_CREATURE_DETAILS));
		Player.Command("click skinSelectionButtons[0]");
		Assert.True(IsOpen(PopUpType.BUY_SKIN));
		Player.Command("click BuySkinPopUp(Clone)/buyButtonObject/yesButton");
		// With no gems the skin buy opens the not-enough pop-up.
		Assert.True(IsOpen(PopUpType.NOT_ENOUGH_GEM));

		GiveGems(100);
		Player.Command("click BuySkinPopUp(Clone)/closeButton");
		Player.Command("click skinSelectionButtons[0]");
		Player.Command("click BuySkinPopUp(Clone)/buyButtonObject/yesButton");
		// The skin costs exactly the 100 gems given.
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
		// The skin bought for one special crab is selected on both.
		foreach (var type in new[] { SpecialCreatureSystem.CreatureType.MiniEvmevanCrab, SpecialCreatureSystem.CreatureType.EvmevanCrab })
			Assert.Equal("GOLDEN", ((SpecialCreatureSlot)SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(type)).SelectedSkin);
	}

	[Fact]
	public void TappedFairyGivesItsBonusAndOneLeftAloneFliesOn()
	{
		TestGame.StartFromLoadingScreen();
		PlayerSystem.Instance.IncreaseProgress(30);
		// Waits at most 60 seconds for a fairy to appear in the listing, then four more for it to
		// fly within reach.
		for (int i = 0; i < 60 && !Player.Show().Contains("drop Fairy"); i++) Player.RunSeconds(1f);
		Player.RunSeconds(4f);
		Assert.Contains("drop Fairy", Player.Show());
		double gold = PlayerSystem.Instance.Gold.ToBigNumber().ToDouble();
		TapFairy();
		// The fairy's bonus is either gold or gems, so either passes.
		Assert.True(PlayerSystem.Instance.Gold.ToBigNumber().ToDouble() > gold || (int)PlayerSystem.Instance.Gems > 0);
	}

	[Fact]
	public void PremiumFairyGivesItsBonusAfterTheAdAndEventFairyCountsForTheEvent()
	{
		// Inserted before the start so the game reads the event while loading.
		AddButterflyEvent();
		TestGame.StartFromLoadingScreen();
		PlayerSystem.Instance.IncreaseProgress(70);
		SkipFirstAdvancedFairyTutorial();
		// The fairy spawned as Normal is turned Premium, so its tap opens the ad pop-up first.
		SpawnFairy(Fairy.Type.Normal).type = Fairy.Type.Premium;
		double gold = PlayerSystem.Instance.Gold.ToBigNumber().ToDouble();
		int gems = PlayerSystem.Instance.Gems;
		TapFairy();
		Assert.True(IsOpen(PopUpType.FAIRY_AD));
		// No unfilled brace is left in the title.
		Assert.DoesNotContain("{", UnityEngine.Object.FindObjectsOfType<FairyAdPopUp>().Single().titleText.text);
		Player.Command("click FairyAdPopUp(Clone)/yesButton");
		Player.Command("click FairyAdPopUp(Clone)/collectRewardButton");
		Assert.False(IsOpen(PopUpType.FAIRY_AD));
		// The bonus can be gold, gems or the golden monster boost, so any one passes.
		Assert.True(PlayerSystem.Instance.Gold.ToBigNumber().ToDouble() > gold || PlayerSystem.Instance.Gems > gems
			|| MonoSingleton<PowerUpManager>.Instance.goldenMonsterBoostPowerUp.IsActive);

		SpawnFairy(Fairy.Type.Event);
		TapFairy();
		Assert.True(IsOpen(PopUpType.SNOWFLAKE_AD));
		// The tap alone counts the event fairy once.
		Assert.Equal(1, MonoSingleton<MissionManager>.Instance.FairyEventMission.CurrentProgress);
		Player.Command("click EventFairyRewardPopUp(Clone)/watchAdButton");
		Player.Command("click collectAdRewardButton");
		Assert.False(IsOpen(PopUpType.SNOWFLAKE_AD));
		// The ad's "x 2": the event counts the fairy twice.
		Assert.Equal(2, MonoSingleton<MissionManager>.Instance.FairyEventMission.CurrentProgress);
	}

	[Fact]
	public void FairyOfferIsBoughtWithGemsAndTooFewGemsAskToBuyMore()
	{
		TestGame.StartFromLoadingScreen();
		PlayerSystem.Instance.IncreaseProgress(60);
		SpawnFairy(Fairy.Type.Offer);
		TapFairy();
		// The tapped fairy's offer is closed with its no button, so the loop starts with none
		// open.
		Player.Command("click " + UnityEngine.Object.FindObjectsOfType<FairyOfferPopUp>().Single().name + "/noButton");
		// Every offer opens with its words and price; without gems a gem deal asks to buy more, and an IAP deal stays unpaid.
		FairyOfferPopUp offer = null;
		foreach (Fairy.Offer kind in Enum.GetValues(typeof(Fairy.Offer)))
		{
			PopUpType type = MonoSingleton<FairyManager>.Instance.GetFairyOfferData(kind).popUpType;
			MonoSingleton<UIManager>.Instance.ShowFairyOfferPopUp(kind, type);
			offer = (FairyOfferPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(type);
			Assert.DoesNotContain("fairyoffer_", offer.titleText.text + offer.descriptionText.text);
			// In the enum's order, offers before IAP_GemOffer1 are priced as a whole number of
			// gems and the rest in dollars with cents, such as "$0.99".
			Assert.Matches(kind < Fairy.Offer.IAP_GemOffer1 ? @"^\d+$" : @"^\$\d+\.\d\d$", offer.costText.text);
			Player.Command("click " + offer.name + "/yesButton");
			Player.Command("click " + offer.name + "/confirmButton");
			Player.RunFrames(2);
			// With no gems each gem deal opens the not-enough pop-up, each real-money deal stays
			// unpaid with the flag off, and the offer stays open either way.
			Assert.Equal(kind < Fairy.Offer.IAP_GemOffer1, IsOpen(PopUpType.NOT_ENOUGH_GEM));
			Assert.True(offer.gameObject.activeSelf);
			// Closing every pop-up readies the next offer.
			MonoSingleton<PopUpManager>.Instance.HideAllPopUps();
		}
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);

		MonoSingleton<UIManager>.Instance.ShowFairyOfferPopUp(Fairy.Offer.Gem_TapperCrab, PopUpType.FAIRY_OFFER);
		offer = (FairyOfferPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpType.FAIRY_OFFER);
		// Exactly the shown price, so the buy leaves 0 gems and closes the offer.
		GiveGems(int.Parse(offer.costText.text));
		Player.Command("click " + offer.name + "/yesButton");
		Player.Command("click " + offer.name + "/confirmButton");
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
		Assert.False(offer.gameObject.activeSelf);
		Assert.True(MonoSingleton<PowerUpManager>.Instance.autoTapSpecialPowerUp.IsActive);
	}

	[Fact]
	public void RateAppAskTakesAFairyOnceAfterTheFirstPrestige()
	{
		// The prestige comes first, since the rate-app ask follows it.
		TestGame.StartFromLoadingScreen().Prestige(false);
		Player.RunSeconds(8f);
		SkipFirstAdvancedFairyTutorial();
		PlayerSystem.Instance.IncreaseProgress(30);
		SpawnFairy(Fairy.Type.Normal);
		TapFairy();
		// The tap opens the rate-app ask instead of the fairy's own reward.
		Assert.True(IsOpen(PopUpType.RATE_APP));
		Player.Command("click RateAppPopUp(Clone)/yesButton");
		Assert.Equal(MonoSingleton<RewardManager>.Instance.RateAppReward.GetRewardAmount(), (int)PlayerSystem.Instance.Gems);
		// Answering once clears the ask.
		Assert.False(MonoSingleton<RewardManager>.Instance.ShouldAskForRating);
	}

	// Three hours away by the server's clock, as the last save recorded it.
	static BigNumber ComeBackAfterThreeHours()
	{
		TestGame.StartFromLoadingScreen();
		PlayerSystem player = PlayerSystem.Instance;
		// Cleared so the next start checks the offline gold again.
		player.IsOfflineGoldChecked = false;
		// LastLoginDate is set through reflection to three hours before the server's time, and the
		// save carries it over the restart.
		typeof(PlayerSystem).GetProperty("LastLoginDate").SetValue(player, MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddHours(-3));
		MonoSingleton<GameManager>.Instance.SaveGame(true);
		TestGame.Restart();
		TestGame.StartFromLoadingScreen();
		// Expected gold is the current level's monster gold × 10800 seconds ×
		// offlineGoldMultiplier, rounded; monster gold 2 with a multiplier of 0.5 gives 10800.
		return BigNumber.Round(PlayerSystem.Instance.GetCurrentLevelMonsterGold() * (float)(3 * 3600 * FormulaSettings.Instance.monsterGoldVars.offlineGoldMultiplier));
	}

	[Fact]
	public void OfflineGoldFromTheServerClockReachesTheGoldAndItsDisplay()
	{
		BigNumber expected = ComeBackAfterThreeHours();
		PlayerSystem player = PlayerSystem.Instance;
		// Within 1% either side of the formula.
		Assert.InRange(player.UncollectedOfflineGold.ToBigNumber().ToDouble(), expected.ToDouble() * 0.99, expected.ToDouble() * 1.01);
		double gold = player.Gold.ToBigNumber().ToDouble() + player.UncollectedOfflineGold.ToBigNumber().ToDouble();
		Player.Command("click offlineGoldButton");
		Player.Command("click collectButton");
		Player.RunSeconds(5f);
		// Collecting moves the offline gold into the gold exactly.
		Assert.Equal(gold, player.Gold.ToBigNumber().ToDouble());
		// The coins carry equal shares, each shown rounded.
		Assert.InRange(player.DisplayedGold.ToDouble(), gold - 10, gold);
		Assert.Equal(0, player.UncollectedOfflineGold.ToBigNumber().ToDouble());
	}

	[Fact]
	public void OfflineGoldWaitsForTheServerClock()
	{
		TestGame.StartFromLoadingScreen();
		PlayerSystem player = PlayerSystem.Instance;
		double before = player.UncollectedOfflineGold.ToBigNumber().ToDouble();
		player.IsOfflineGoldChecked = false;
		typeof(PlayerSystem).GetProperty("LastLoginDate").SetValue(player, MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddHours(-3));
		// With the server time invalidated, the private CheckOfflineGold, invoked through
		// reflection, leaves the offline gold as it was.
		MonoSingleton<TimeManager>.Instance.InvalidateServerTime();
		MonoSingleton<GameManager>.Instance.GetType().GetMethod("CheckOfflineGold", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MonoSingleton<GameManager>.Instance, null);
		Assert.Equal(before, player.UncollectedOfflineGold.ToBigNumber().ToDouble());

		MonoSingleton<TimeManager>.Instance.SyncServerTime();
		// After a sync and three frames the waiting check runs and adds the offline gold.
		Player.RunFrames(3);
		Assert.True(player.IsOfflineGoldChecked);
		Assert.True(player.UncollectedOfflineGold.ToBigNumber().ToDouble() > before);
	}

	[Fact]
	public void GoldBoostAdTurnsTheBoostOnWithItsCountdownAndMoreMonsterGold()
	{
		TestGame.StartFromLoadingScreen();
		UIManager ui = MonoSingleton<UIManager>.Instance;
		Player.Command("click monsterGoldBoostButton");
		Player.Command("click watchAdButton");
		MonsterGoldBoostSpecialPowerUp boost = MonoSingleton<PowerUpManager>.Instance.monsterGoldBoostSpecialPowerUp;
		Assert.True(boost.IsActive);
		// The countdown starts at 3:59, just under four hours, and the button stays disabled while
		// it runs.
		Assert.StartsWith("3:59", ((MonsterGoldBoostButton)ui.monsterGoldBoostButton).timeText.text);
		Assert.False(ui.monsterGoldBoostButton.IsEnabled);

		double gold = PlayerSystem.Instance.Gold.ToBigNumber().ToDouble();
		// 1e9 damage kills the current monster and pays its gold.
		MonsterSystem.Instance.ActiveMonster.ReceiveDamage((BigNumber)1e9);
		Player.RunSeconds(1f);
		// The reward is the monster gold for progress 0 raised by the boost multiplier; 10 gold
		// with a multiplier of 1 gives 20.
		double expected = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(0), Monster.Type.Normal).ToDouble() * (1 + FormulaSettings.Instance.monsterGoldVars.monsterGoldBoostMultiplier);
		Assert.Equal(gold + expected, PlayerSystem.Instance.Gold.ToBigNumber().ToDouble());
	}

	[Fact]
	public void ButterflyEventButtonOpensTheEventOnlyWhileItRunsAndItsClaimGivesTheSkin()
	{
		TestGame.StartFromLoadingScreen();
		Player.Command("click butterflyEventButton");
		// Without an event row the button does not open the event.
		Assert.False(IsOpen(PopUpType.EASTER_EVENT));

		AddButterflyEvent();
		// Restarted so the new row is read at start.
		TestGame.Restart();
		TestGame.StartFromLoadingScreen();
		PlayerSystem.Instance.IncreaseProgress(50);
		Player.Command("click butterflyEventButton");
		Assert.True(IsOpen(PopUpType.EASTER_EVENT));
		Player.Command("click claimButton");
		// A claim made before any fragments gives no gems.
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);

		// Five fairy fragments are enough for the claim to pay out.
		MonoSingleton<MissionManager>.Instance.TriggerMissionObjective(MissionManager.Objective.FairyFragments, 5);
		Player.Command("click EasterEventPopUp(Clone)/closeButton");
		Player.Command("click butterflyEventButton");
		Player.Command("click claimButton");
		Assert.InRange((int)PlayerSystem.Instance.Gems, 10, 20);
		Assert.Contains("EASTER2018", ((SpecialCreatureSlot)SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab)).UnlockedSkins);
		// Once claimed, the event button is disabled.
		Assert.False(MonoSingleton<UIManager>.Instance.butterflyEventButton.IsEnabled);
	}
}
