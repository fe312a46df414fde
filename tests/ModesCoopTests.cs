/*
 * Plays co-op from a started game. The constructor starts a fresh game from the loading screen,
 * lets thirty simulated seconds pass and closes the welcome pop-up. AsCoopPlayer skips the
 * tutorials, unlocks the custom crab, applies ModesTests.AsHonestPlayer and adds an ally user row.
 * RunEvent inserts event rows, saves and restarts, so the events are in place at the next start.
 * Fight and TapOrWait go from the hub button into a fight and end it by tapping or by waiting.
 * Tests edit Parse.LocalServer rows and saved JSON between steps to set up dates, sessions and
 * thanks.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine;
using Xunit;
using PopUpType = PopUpManager.PopUpType;

// Co-op, played from the loading screen with the start's commands behind the anti-cheat check.
public class ModesCoopTests
{
	public ModesCoopTests()
	{
		TestGame.Fresh();
		TestGame.StartFromLoadingScreen();
		// The intro, then its welcome.
		Player.RunSeconds(30f);
		Player.Command("click PopUp(Clone)/closeButton");
	}

	// The player an honest game has made by the time co-op is open: its tutorial seen and its crab unlocked.
	static void AsCoopPlayer()
	{
		TutorialManager.Instance.SkipTutorial();
		CustomCreatureManager.Instance.UnlockPlayerCustomCreature();
		ModesTests.AsHonestPlayer();
		// Adds another user named Ally at level 4 with empty custom crab data. Later tests find
		// this row by its name.
		LocalServer.Insert("_User", new JObject { ["playerName"] = "Ally", ["playerLevel"] = 4, ["customCrabData"] = "" });
	}

	static void RunEvent(string code)
	{
		// The EASTER2018_COOPMONSTER event is always inserted with the requested code, and each
		// runs from a day ago to five days ahead.
		foreach (string eventCode in new[] { "EASTER2018_COOPMONSTER", code })
			LocalServer.Insert("Events", new JObject { ["eventCode"] = eventCode, ["startDate"] = LocalServer.Date(DateTime.UtcNow.AddDays(-1)), ["endDate"] = LocalServer.Date(DateTime.UtcNow.AddDays(5)) });
		// The save comes before the restart, and AsHonestPlayer is applied again after the new
		// start.
		GameManager.Instance.SaveGame(true, false, true);
		TestGame.Restart();
		TestGame.StartFromLoadingScreen();
		ModesTests.AsHonestPlayer();
	}

	static CoopGameManager.GameState State { get { return CoopGameManager.Instance.CurrentGameState; } }

	// Into a fight from the hub; won by crabs sent at the reptile, or lost by waiting.
	static void Fight(bool win, string fightButton = "CoopReptilePopUp(Clone)/cooldownReadyPanel/fightButton")
	{
		Player.Command("click coopButton");
		Player.Command("click CoopMainPopUp(Clone)/fightButton");
		Player.Command("click " + fightButton);
		// Six seconds pass before the trigger is clicked to begin the fight.
		Player.RunSeconds(6f);
		Player.Command("click triggerUiItem");
		Player.RunSeconds(1f);
		TapOrWait(win);
	}

	static void TapOrWait(bool win)
	{
		// To win, it taps up to ten times, half a second apart, stopping once the state is Ended.
		// To lose, it does not tap.
		for (int i = 0; win && i < 10 && State != CoopGameManager.GameState.Ended; i++)
		{
			Player.Command("tap 540 900");
			Player.RunSeconds(0.5f);
		}
		// Then it waits 8 s after a win, or 31 s to let a loss run out.
		Player.RunSeconds(win ? 8f : 31f);
	}

	[Fact]
	public void CoopTutorialPastItsDistanceUnlocksTheHubAndTheCrab()
	{
		// The earlier tutorials seen, co-op's still to come.
		TutorialManager tutorials = TutorialManager.Instance;
		tutorials.SkipTutorial();
		// The tutorial save is loaded back with CoopUnlock set false, so co-op's tutorial is the
		// only one left.
		JObject seen = JObject.Parse(tutorials.GetSaveGameData());
		seen["CoopUnlock"] = false;
		tutorials.LoadSaveGameData(46, seen.ToString());
		Player.Command("click coopButton");
		// Below the needed progress, the hub does not open.
		Assert.False(ModesTests.IsOpen(PopUpType.COOP_MAIN));

		// Adding 751 progress lets the button start co-op's tutorial fight, which a tap and 35
		// seconds finish.
		PlayerSystem.Instance.IncreaseProgress(751);
		Player.Command("click coopButton");
		Player.RunSeconds(10f);
		Assert.Equal(CoopGameManager.GameState.Tutorial, State);
		Player.Command("tap 540 900");
		Player.RunSeconds(35f);
		Assert.True(ModesTests.IsOpen(PopUpType.COOP_MAIN));
		Assert.True(ModesTests.IsOpen(PopUpType.CUSTOM_CREATURE_UNLOCKED));
		Player.Command("click CustomCreatureUnlockedPopUp(Clone)/closeButton");
		Player.RunSeconds(1f);
		Assert.True(tutorials.HasCoopUnlocked);
		// The unlock leaves the custom crab with four part levels in total.
		Assert.Equal(4, CustomCreatureManager.Instance.TotalPartLevels);
	}

	[Fact]
	public void FightIsWonByCrabsAtTheReptileRefusedToAFlaggedPlayerAndPaidWithGemsOnCooldown()
	{
		TutorialManager.Instance.SkipTutorial();
		CustomCreatureManager.Instance.UnlockPlayerCustomCreature();
		Player.Command("click coopButton");
		Player.Command("click CoopMainPopUp(Clone)/fightButton");
		// Without AsCoopPlayer's honest-player setup, fighting opens the CHEATER pop-up.
		Assert.True(ModesTests.IsOpen(PopUpType.CHEATER));
		Player.Command("click PopUp(Clone)/closeButton");
		Player.Command("click CoopMainPopUp(Clone)/closeButton");

		AsCoopPlayer();
		Fight(true);
		Assert.True(ModesTests.IsOpen(PopUpType.COOP_BATTLE_WIN));
		Assert.Equal(1, CoopManager.Instance.NormalReptileKillCount);
		// A won fight writes exactly one CoopContributions row.
		Assert.Single(LocalServer.Rows("CoopContributions"));
		Player.Command("click doneButton");
		Player.RunSeconds(5f);

		// With the free entry spent, the paid fight needs gems, and with none, NOT_ENOUGH_GEM
		// opens.
		Assert.False(CoopManager.Instance.IsFreeEntryAvailable);
		Player.Command("click CoopMainPopUp(Clone)/fightButton");
		Player.Command("click fightNowButton");
		Player.Command("click confirmFightNowButton");
		Assert.True(ModesTests.IsOpen(PopUpType.NOT_ENOUGH_GEM));
		Player.Command("click NotEnoughGemPopUp(Clone)/closeButton");
		// Both the gems and the displayed gems are raised by 100, and the paid fight then takes
		// all 100 and reaches PreGame.
		PlayerSystem.Instance.AddGems(100);
		PlayerSystem.Instance.AddDisplayedGems(100);
		Player.Command("click confirmFightNowButton");
		Player.RunSeconds(6f);
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
		Assert.Equal(CoopGameManager.GameState.PreGame, State);
	}

	[Fact]
	public void AfterAWinTheHelperIsThankedAnAdBringsAnotherFightAndAlliesShowWhoThanked()
	{
		AsCoopPlayer();
		Fight(true);
		Player.Command("click thankButton");
		JObject ally = LocalServer.Rows("_User").Single(u => (string)u["playerName"] == "Ally");
		// Thanking adds one to the ally's thanksTotal on the server.
		Assert.Equal(1, (int)ally["thanksTotal"]);
		// The ally had thanked the player for an earlier fight.
		JObject me = LocalServer.Rows("_User").Single(u => u["username"] != null);
		// The player's own row, the only one with a username, gets one thanks entry from the ally
		// and a thanksTotal of 1.
		me["thanks"] = new JArray(new JObject { ["userId"] = ally["objectId"], ["playerName"] = "Ally", ["playerLevel"] = 4, ["customCrabData"] = "" });
		me["thanksTotal"] = 1;

		Player.Command("click watchAdButton");
		Player.RunSeconds(6f);
		// The ad leads to a second fight, marked as an ad fight.
		Assert.True(CoopGameManager.Instance.IsAdFight);
		Player.Command("click triggerUiItem");
		TapOrWait(true);
		// After the second win, the ad button is disabled.
		Assert.False(((CoopBattleWinPopUp)PopUpManager.Instance.GetPopUp(PopUpType.COOP_BATTLE_WIN)).watchAdButton.IsEnabled);
		Player.Command("click doneButton");
		Player.RunSeconds(5f);
		Player.Command("click alliesButton");
		Assert.Equal("Ally", UnityEngine.Object.FindObjectsOfType<CoopThanksListItem>().Single().nameText.text);
		// The level exp is the exp for one thanks plus 10 for each of the two fights.
		Assert.Equal(FormulaCalculations.CalculateExpForThanks(1) + 2 * 10, CoopManager.Instance.CurrentLevelExp);
	}

	[Fact]
	public void FightRefusedByTheServerLeavesTheVictoryScreenUsableAndKeepsThePaidGems()
	{
		AsCoopPlayer();
		Fight(true);
		// The session runs out, so the server refuses the next fight.
		LocalServer.Session(ParseUser.CurrentUser.SessionToken)["expiresAt"] = LocalServer.Date(DateTime.UtcNow.AddDays(-1));
		Player.Command("click watchAdButton");
		Player.RunSeconds(6f);
		// The refusal shows an ERROR pop-up, while both buttons of the victory screen stay
		// enabled.
		Assert.True(ModesTests.IsOpen(PopUpType.ERROR));
		var win = (CoopBattleWinPopUp)PopUpManager.Instance.GetPopUp(PopUpType.COOP_BATTLE_WIN);
		Assert.True(win.doneButton.IsEnabled && win.watchAdButton.IsEnabled);
		Player.Command("click PopUp(Clone)/closeButton");
		Player.Command("click doneButton");
		Player.RunSeconds(5f);
		Assert.False(ModesTests.IsOpen(PopUpType.COOP_BATTLE_WIN));

		PlayerSystem.Instance.AddGems(100);
		PlayerSystem.Instance.AddDisplayedGems(100);
		Player.Command("click CoopMainPopUp(Clone)/fightButton");
		Player.Command("click fightNowButton");
		Player.Command("click confirmFightNowButton");
		Player.RunSeconds(6f);
		// The refused paid fight keeps all 100 gems and never reaches PreGame.
		Assert.Equal(100, (int)PlayerSystem.Instance.Gems);
		Assert.NotEqual(CoopGameManager.GameState.PreGame, State);
	}

	[Fact]
	public void LostFightIsRevivedForGemsOnlyWhenThePlayerHasThemOrLeft()
	{
		AsCoopPlayer();
		Fight(false);
		Assert.True(ModesTests.IsOpen(PopUpType.COOP_BATTLE_FAIL));
		Player.Command("click reviveButton");
		Player.Command("click confirmButton");
		// Reviving with no gems opens NOT_ENOUGH_GEM and leaves the state at TimeUp.
		Assert.True(ModesTests.IsOpen(PopUpType.NOT_ENOUGH_GEM));
		Assert.Equal(CoopGameManager.GameState.TimeUp, State);

		Player.Command("click NotEnoughGemPopUp(Clone)/closeButton");
		PlayerSystem.Instance.AddGems(100);
		PlayerSystem.Instance.AddDisplayedGems(100);
		Player.Command("click confirmButton");
		Player.Command("click triggerUiItem");
		// With 100 gems, the confirm succeeds: the trigger starts the revived fight, and all the
		// gems are spent.
		Assert.Equal(CoopGameManager.GameState.Revived, State);
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);

		// Another 33 s loses again. Cancelling then ends co-op and returns to the hub, with the
		// main game back in its Normal state.
		Player.RunSeconds(33f);
		Assert.True(ModesTests.IsOpen(PopUpType.COOP_BATTLE_FAIL));
		Player.Command("click CoopBattleFailPopUp(Clone)/cancelButton");
		Player.RunSeconds(5f);
		Assert.Equal(CoopGameManager.GameState.Ended, State);
		Assert.True(ModesTests.IsOpen(PopUpType.COOP_MAIN));
		Assert.Equal(GameManager.GameState.Normal, GameManager.Instance.CurrentGameState);
	}

	[Fact]
	public void ChestOpensIntoThreePartsAndAPaidPackBringsMore()
	{
		AsCoopPlayer();
		CoopManager.Instance.AddChest(1);
		Player.Command("click coopButton");
		Player.Command("click chestButton");
		Player.Command("click CoopChestPopUp(Clone)/chestButton");
		Player.RunSeconds(6f);
		// Opening the one chest adds three part levels to the four from the unlock and leaves none
		// unopened.
		Assert.Equal(4 + 3, CustomCreatureManager.Instance.TotalPartLevels);
		Assert.Equal(0, CoopManager.Instance.UnopenedChests);
		var chest = (CoopChestPopUp)PopUpManager.Instance.GetPopUp(PopUpType.COOP_CHEST);
		// Each shown part has exactly one active stat text, and that text is not empty.
		Assert.All(chest.chestCustomCreatureParts, part => Assert.NotEmpty(part.statTexts.Single(text => text.gameObject.activeInHierarchy).text));

		Player.Command("click chestIAPItemList[1]/buyButton");
		Player.RunSeconds(1f);
		// The purchase without payment leaves the chest count at 0.
		Assert.Equal(0, CoopManager.Instance.UnopenedChests);
		// The payment flag is set only around the purchase and is cleared in finally, so it cannot
		// stay on after a failure.
		IAPAgent.paidForTests = true;
		try
		{
			Player.Command("click chestIAPItemList[1]/buyButton");
			Player.RunSeconds(3f);
		}
		finally
		{
			IAPAgent.paidForTests = false;
		}
		// The paid second pack adds five chests.
		Assert.Equal(5, CoopManager.Instance.UnopenedChests);
	}

	[Fact]
	public void OwnCrabWearsAnOwnedPartPickedInItsDetails()
	{
		AsCoopPlayer();
		CustomCreatureManager creatures = CustomCreatureManager.Instance;
		var bodies = creatures.GetCustomCreaturePartsListBySlot(CustomCreaturePartSettings.Slot.Body);
		var starter = creatures.PlayerCustomCreatureData.bodyPartSettings;
		// The first body that is not the starter is acquired, and the last is left locked. Both
		// are picked by list position.
		CustomCreaturePartData owned = bodies.First(part => part.PartSettings != starter);
		CustomCreaturePartData locked = bodies.Last(part => part.PartSettings != starter);
		creatures.AcquireNewPart(owned.PartSettings);
		Player.Command("click coopButton");
		Player.Command("click customCreatureUiItem");
		// The click index is the part's list position plus one. Clicking the locked body leaves
		// the starter on.
		Player.Command("click avatarTabUI/customCreaturePartsUiContainer/customCreaturePartsUiPrefab(Clone)/uiItem " + (bodies.IndexOf(locked) + 1));
		Assert.Same(starter, creatures.PlayerCustomCreatureData.bodyPartSettings);
		Player.Command("click avatarTabUI/customCreaturePartsUiContainer/customCreaturePartsUiPrefab(Clone)/uiItem " + (bodies.IndexOf(owned) + 1));
		Assert.Same(owned.PartSettings, creatures.PlayerCustomCreatureData.bodyPartSettings);
		// The details show exactly one stat line, and it has text.
		Assert.NotEmpty(UnityEngine.Object.FindObjectOfType<AvatarTabUI>().partInfoStatTextList.Single().text);
	}

	[Fact]
	public void YesterdaysWarContributionIsClaimedFromTheHub()
	{
		AsCoopPlayer();
		Fight(true);
		Player.Command("click doneButton");
		Player.RunSeconds(5f);
		Player.Command("click CoopMainPopUp(Clone)/closeButton");

		// A day later.
		JObject contribution = LocalServer.Rows("CoopContributions").Single();
		// Backdating both the server row and the saved LastContribution by a day makes the
		// contribution yesterday's, and the co-op save is reloaded with the change.
		contribution["date"] = LocalServer.Date(DateTime.UtcNow.AddDays(-1));
		JObject coop = JObject.Parse(CoopManager.Instance.GetSaveGameData());
		coop["LastContribution"] = DateTime.UtcNow.AddDays(-1);
		CoopManager.Instance.LoadSaveGameData(46, coop.ToString());
		Player.Command("click coopButton");
		Player.RunSeconds(1f);
		Player.Command("click claimWarRewardButton");
		Player.RunSeconds(6f);
		// Claiming marks the server row claimed and clears the last contribution date.
		Assert.True((bool)contribution["claimed"]);
		// The fight's exp, then the contribution the win announced (a fifth of the reptile's 10 exp) and a tenth of the war's.
		Assert.Equal(10 + 2, CoopManager.Instance.CurrentLevelExp);
		Assert.Null(CoopManager.Instance.LastContributionDate);
	}

	[Fact]
	public void EasterEventKillsFillItsMissionWhoseEventChestGivesLegendaryParts()
	{
		AsCoopPlayer();
		RunEvent("EASTER2018_COOP");
		Fight(true);
		// A win during the Easter event counts once toward its mission.
		Assert.Equal(1, MissionManager.Instance.CoopEventMission.CurrentProgress);
		Player.Command("click doneButton");
		Player.RunSeconds(5f);

		// Nine more fragments, on top of the fight's one, complete a round whose reward is one
		// event chest.
		MissionManager.Instance.TriggerMissionObjective(MissionManager.Objective.CoopFragments, 9);
		Player.Command("click eventChestButton");
		Player.Command("click claimMissionRewardButton");
		Player.RunSeconds(3f);
		Assert.Equal(1, CoopManager.Instance.UnopenedEventChests);
		int parts = CustomCreatureManager.Instance.TotalPartLevels;
		Player.Command("click CoopEventChestPopUp(Clone)/chestButton");
		Player.RunSeconds(6f);
		// Opening the event chest adds three part levels and leaves none unopened.
		Assert.Equal(parts + 3, CustomCreatureManager.Instance.TotalPartLevels);
		Assert.Equal(0, CoopManager.Instance.UnopenedEventChests);

		// A save made in an earlier run of the event, loaded while this one runs, starts the mission over.
		JObject missions = JObject.Parse(MissionManager.Instance.GetSaveGameData());
		missions["CoopEvent"]["Id"] = "earlierEvent";
		MissionManager.Instance.LoadSaveGameData(46, missions.ToString());
		Assert.Equal(0, MissionManager.Instance.CoopEventMission.CompletedRounds);
		Assert.Equal(0, MissionManager.Instance.CoopEventMission.CurrentProgress);
		Assert.NotEqual("earlierEvent", MissionManager.Instance.CoopEventMission.Id);
	}

	[Fact]
	public void WinAfterTheEasterMissionIsClaimedStillShowsTheVictoryScreen()
	{
		AsCoopPlayer();
		RunEvent("EASTER2018_COOP");
		Player.Command("click coopButton");
		// Its five rounds, each claimed.
		for (int i = 0; i < 5; i++)
		{
			// Each round gets twenty fragments, then its claim and the closing of its chest
			// pop-up.
			MissionManager.Instance.TriggerMissionObjective(MissionManager.Objective.CoopFragments, 20);
			Player.Command("click eventChestButton");
			Player.Command("click claimMissionRewardButton");
			Player.RunSeconds(3f);
			Player.Command("click CoopEventChestPopUp(Clone)/closeButton");
		}
		Assert.True(MissionManager.Instance.CoopEventMission.IsMissionComplete);
		Player.Command("click CoopMainPopUp(Clone)/closeButton");

		Fight(true);
		Assert.True(ModesTests.IsOpen(PopUpType.COOP_BATTLE_WIN));
	}

	[Fact]
	public void Coop2MilestonesGiveGemsAnInstantChestAndAChosenReward()
	{
		AsCoopPlayer();
		RunEvent("CNY2018_COOP2");
		MissionManager.Instance.TriggerMissionObjective(MissionManager.Objective.Coop2Fragments, 10);
		Player.Command("click coopButton");
		Player.Command("click event2Button");
		Player.Command("click claimButton 2");
		// Clicking the second claim button opens no instant chest.
		Assert.False(ModesTests.IsOpen(PopUpType.EVENTINSTANTCHEST));
		Player.Command("click claimButton");
		// The first claim pays 20 gems.
		Assert.Equal(20, (int)PlayerSystem.Instance.Gems);
		// A claimed milestone's button is gone.
		Player.Command("click claimButton");
		Assert.Equal(20, (int)PlayerSystem.Instance.Gems);

		// A win once the last milestone is reached shows the event's complete sticker until a tap.
		MissionManager.Instance.TriggerMissionObjective(MissionManager.Objective.Coop2Fragments, 20);
		Player.Command("click Coop2EventPopUp(Clone)/closeButton");
		Player.Command("click CoopMainPopUp(Clone)/closeButton");
		Fight(true);
		// Right after the win, the victory pop-up is not open. A tap and two seconds then show it.
		Assert.False(ModesTests.IsOpen(PopUpType.COOP_BATTLE_WIN));
		Player.Command("tap 540 960");
		Player.RunSeconds(2f);
		Assert.True(ModesTests.IsOpen(PopUpType.COOP_BATTLE_WIN));
		Player.Command("click doneButton");
		Player.RunSeconds(5f);
		Player.Command("click event2Button");
		Player.Command("click claimButton");
		Player.RunSeconds(3f);
		int parts = CustomCreatureManager.Instance.TotalPartLevels;
		Player.Command("click EventInstantChestPopUp(Clone)/uiItem");
		Player.RunSeconds(6f);
		// The instant chest adds three part levels, and its item is clicked once more afterwards.
		Assert.Equal(parts + 3, CustomCreatureManager.Instance.TotalPartLevels);
		Player.Command("click EventInstantChestPopUp(Clone)/uiItem");
		Player.RunSeconds(3f);

		Player.Command("click claimButton");
		// The chosen reward is the item at index 2 and gives three skill points. After it, all
		// three milestones read as claimed.
		Player.Command("click rewardPopUpItems[2]/uiItem");
		Player.Command("click DynamicRewardPopUp(Clone)/claimButton");
		Assert.Equal(3, (int)SkillManager.Instance.SkillPoints);
		Assert.Equal(new[] { true, true, true }, MissionManager.Instance.Coop2EventMission.RewardsClaimed);
	}
}
