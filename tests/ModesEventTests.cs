/*
 * Plays the idol quests and the monthly Ancient Scarab event by driving the game with scripted
 * player commands, and checks the game's managers and pop-ups after each step. The constructor
 * gives each test a new game that is past the intro and has the tutorial skipped. The helpers add
 * gems and tap on-screen drops. MonthlyEvent edits the local server's Events rows and the tutorial
 * save data, then saves and restarts so that a new session reads them. Each restart replaces the
 * game field, so the tests have to read it again after every call.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine;
using Xunit;
using PopUpType = PopUpManager.PopUpType;

// The idol quests and the monthly Ancient Scarab event, played from the loading screen with the start's commands.
public class ModesEventTests
{
	/// <summary>
	/// MonthlyEvent reassigns this after each restart, so it is not readonly and the tests must not
	/// keep an older reference.
	/// </summary>
	GameManager game;

	/// <summary>
	/// xUnit builds a new instance for every fact, so each test starts from its own fresh game. The
	/// 30 seconds, the closed welcome pop-up and the skipped tutorial come before any of the test's
	/// own commands.
	/// </summary>
	public ModesEventTests()
	{
		TestGame.Fresh();
		game = TestGame.StartFromLoadingScreen();
		// The intro, then its welcome.
		Player.RunSeconds(30f);
		Player.Command("click PopUp(Clone)/closeButton");
		TutorialManager.Instance.SkipTutorial();
	}

	/// <summary>
	/// Raises both the balance and the displayed balance by the same amount. The tests call it with
	/// 100 right after the same purchase was refused with no gems.
	/// </summary>
	static void GiveGems(int gems)
	{
		PlayerSystem.Instance.AddGems(gems);
		PlayerSystem.Instance.AddDisplayedGems(gems);
	}

	/// <summary>
	/// Reads the Player.Show() text line by line and keeps only lines that begin with "drop
	/// &lt;kind&gt;:". It taps the last two space-separated words of each line as screen
	/// coordinates, so a line ending in "312 640" becomes "tap 312 640". The coordinates must
	/// therefore be the final two tokens. If nothing matches, it taps nothing.
	/// </summary>
	static void TapDrops(string kind)
	{
		foreach (string drop in Player.Show().Split('\n').Where(line => line.StartsWith("drop " + kind + ":")))
		{
			string[] words = drop.Split(' ');
			Player.Command("tap " + words[words.Length - 2] + " " + words[words.Length - 1]);
		}
	}

	/// <summary>
	/// Walks the three idols in the fixed order of the array, and expects each one to drop, open,
	/// complete and pay out before the next one drops.
	/// </summary>
	[Fact]
	public void IdolQuestsDropFromKillsAndRewardGoldenRayBurrowCrabAndMiniCrab()
	{
		PlayerSystem player = PlayerSystem.Instance;
		IdolQuestManager idols = IdolQuestManager.Instance;
		// Minus one marks the power-up as never fired; the handler below overwrites it with the
		// gold held when the massive gold power-up activates, and the later check needs it at zero
		// or more.
		BigNumber goldBeforeRay = -BigNumber.ONE;
		PowerUpManager.Instance.massiveGoldSpecialPowerUp.OnActivated += () => goldBeforeRay = player.Gold;
		// With only this progress and no idol yet, the first click on the button must leave the
		// idol pop-up closed.
		player.IncreaseProgress(60);
		Player.Command("click idolQuestButton");
		Assert.False(ModesTests.IsOpen(PopUpType.IDOLQUEST));
		foreach (IdolQuestManager.IdolQuests quest in new[] { IdolQuestManager.IdolQuests.GoldenRayIdol, IdolQuestManager.IdolQuests.BurrowerCrabIdol, IdolQuestManager.IdolQuests.MiniCrabIdol })
		{
			// The next monster killed by the crabs drops the next idol.
			for (int i = 0; i < 40 && !idols.IsIdolQuestActive; i++)
				Player.Command("tap 540 900");
			// After the bounded tapping loop stops (quest active or 40 taps), three seconds let
			// the drop settle before the current quest is compared with the expected one.
			Player.RunSeconds(3f);
			Assert.Equal(quest, idols.CurrentIdolQuest);
			Player.Command("click idolQuestButton");
			Assert.True(ModesTests.IsOpen(PopUpType.IDOLQUEST));
			// The pop-up shows this quest's five tasks, each titled with its target.
			Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<IdolSubMissionUI>().Count(row => row.gameObject.activeInHierarchy && row.titleLocalizedText.textMesh.text.Length > 0));
			// Closes the pop-up before the tasks are triggered, so that the next click on the
			// button is the one that assembles the idol.
			Player.Command("click IdolQuestPopup(Clone)/closeButton");
			Player.RunSeconds(1f);

			// Its five tasks done while playing, the idol's pieces come together when the quest is opened.
			foreach (MissionManager.Objective task in new[] { MissionManager.Objective.Clicks, MissionManager.Objective.DepthAdvanced, MissionManager.Objective.FairiesCollected, MissionManager.Objective.AbilitiesUsed, MissionManager.Objective.CrabLevelUpgraded })
				MissionManager.Instance.TriggerMissionObjective(task, 300);
			// Distance is read before the quest is opened, so that the burrow crab's dig can be
			// measured against it.
			int progress = player.Progress;
			Player.Command("click idolQuestButton");
			// Twenty-five seconds cover the assembly and the reward. Afterwards no quest may be
			// current.
			Player.RunSeconds(25f);
			Assert.Equal(IdolQuestManager.IdolQuests.None, idols.CurrentIdolQuest);
			// The burrow crab's reward is a burrow crab launched, digging a hundred metres ahead.
			Assert.Equal(quest == IdolQuestManager.IdolQuests.BurrowerCrabIdol, player.Progress >= progress + 100);
			// Only the Golden Ray branch prestiges, so the burrow crab and mini crab quests run on
			// the run after a prestige.
			if (quest == IdolQuestManager.IdolQuests.GoldenRayIdol)
			{
				// The Golden Ray pays far more than the few monsters killed meanwhile.
				Assert.True(goldBeforeRay >= BigNumber.ZERO && (BigNumber)player.Gold - goldBeforeRay > player.GetCurrentLevelMonsterGold() * 100f);
				// After a prestige the next idols drop at any distance.
				game.Prestige(true);
				// Eight seconds let the prestige finish before the loop taps for the next idol.
				Player.RunSeconds(8f);
			}
		}
		// Once the mini crab quest's reward is given, its creature slot is unlocked and its main
		// mission counts as complete.
		Assert.False(SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.MiniEvmevanCrab).IsLocked);
		Assert.True(MissionManager.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete);
	}

	/// <summary>
	/// Without any prestige, moves to distance 460 and kills the active monster by dealing exactly
	/// its current health, which drops the burrow crab idol.
	/// </summary>
	[Fact]
	public void BurrowerIdolDoneBeforeAnyPrestigeDoesNotDropAgainPastItsDistance()
	{
		IdolQuestManager idols = IdolQuestManager.Instance;
		PlayerSystem.Instance.IncreaseProgress(460);
		Player.RunSeconds(3f);
		// Damage equal to CurrentHealth empties it in one hit, standing in for the crabs' kills.
		MonsterSystem.Instance.ActiveMonster.ReceiveDamage(MonsterSystem.Instance.ActiveMonster.CurrentHealth);
		Player.RunSeconds(3f);
		Assert.Equal(IdolQuestManager.IdolQuests.BurrowerCrabIdol, idols.CurrentIdolQuest);
		foreach (MissionManager.Objective task in new[] { MissionManager.Objective.Clicks, MissionManager.Objective.DepthAdvanced, MissionManager.Objective.FairiesCollected, MissionManager.Objective.AbilitiesUsed, MissionManager.Objective.CrabLevelUpgraded })
			MissionManager.Instance.TriggerMissionObjective(task, 300);
		Player.Command("click idolQuestButton");
		Player.RunSeconds(25f);
		// The same five objective triggers and the same 25 seconds as in the first test complete
		// the burrow quest.
		Assert.True(MissionManager.Instance.burrowerCrabIdolQuest.MainMission.IsMissionComplete);

		// The next kill leaves the finished quest finished.
		MonsterSystem.Instance.ActiveMonster.ReceiveDamage(MonsterSystem.Instance.ActiveMonster.CurrentHealth);
		Player.RunSeconds(3f);
		// A second kill at the same distance must not start the finished quest again.
		Assert.Equal(IdolQuestManager.IdolQuests.None, idols.CurrentIdolQuest);
	}

	// A player past the event's distance after a prestige, in the monthly event the server runs: its
	// gene phase, then its war phase once that is over, or a new month's war. New sessions start to
	// see the server's events.
	void MonthlyEvent(string phase, bool hasSeenItsTutorial = true)
	{
		// Only the first call prestiges: it moves 100 ahead, prestiges, waits, then moves 110 more
		// on the new run. Later calls see a nonzero PrestigeCount and skip this part.
		if (PlayerSystem.Instance.PrestigeCount == 0)
		{
			PlayerSystem.Instance.IncreaseProgress(100);
			game.Prestige(true);
			Player.RunSeconds(8f);
			PlayerSystem.Instance.IncreaseProgress(110);
		}
		// Round-trips the tutorial save JSON so that only FirstJade changes, then loads it back.
		JObject tutorials = JObject.Parse(TutorialManager.Instance.GetSaveGameData());
		tutorials["FirstJade"] = hasSeenItsTutorial;
		TutorialManager.Instance.LoadSaveGameData(46, tutorials.ToString());
		// For "war", only MONTHLY_GENE rows are ended; for other phases every Events row is ended
		// a minute ago. ToList copies the matches before they are edited.
		foreach (JObject old in LocalServer.Rows("Events").Where(e => phase != "war" || (string)e["eventCode"] == "MONTHLY_GENE").ToList())
			old["endDate"] = LocalServer.Date(DateTime.UtcNow.AddMinutes(-1));
		// "gene" inserts MONTHLY and MONTHLY_GENE, "next month" inserts MONTHLY only, and "war"
		// inserts nothing. So after "gene" then "war", the MONTHLY row is still running while the
		// gene row has ended.
		foreach (string code in phase == "gene" ? new[] { "MONTHLY", "MONTHLY_GENE" } : phase == "next month" ? new[] { "MONTHLY" } : new string[0])
			LocalServer.Insert("Events", new JObject
			{
				["eventCode"] = code, ["startDate"] = LocalServer.Date(DateTime.UtcNow.AddDays(-1)), ["endDate"] = LocalServer.Date(DateTime.UtcNow.AddDays(5)),
				["eventData"] = code == "MONTHLY" ? "{\"Id\": \"M1\", \"BingoSkillIdList\": [1, 2, 3, 4, 5, 6, 7, 8, 9, 10]}" : null
			});
		// Saving before the restart carries the progress and the edited tutorial flag into the new
		// session.
		game.SaveGame(true, false, true);
		TestGame.Restart();
		game = TestGame.StartFromLoadingScreen();
		Player.RunSeconds(3f);
	}

	[Fact]
	public void FirstMonthlyTutorialOpensTheBingoBoardAndLaterSessionsKeepTheScarabButton()
	{
		// A fresh game has no running event, so the scarab button starts disabled.
		Assert.False(UIManager.Instance.ancientScarabButton.IsEnabled);
		// Passing false marks the jade tutorial as unseen, so this session plays the first-event
		// flow.
		MonthlyEvent("gene", false);
		Player.Command("click ancientScarabButton");
		Player.RunSeconds(4f);
		Assert.True(ModesTests.IsOpen(PopUpType.ANCIENT_SCARAB_POPUP));
		Player.Command("click enterBingoButton");
		Player.RunSeconds(4f);
		Player.Command("click bingoButton");
		Player.RunSeconds(4f);
		// The bingo button activates exactly one skill and completes exactly one card item.
		Assert.Equal(1, MonthlySkillManager.Instance.ActivatedSkillsCount);
		Assert.Single(MonthlySkillManager.Instance.MonthlyBingoCard.Items, skill => skill.IsCompleted);
		Player.Command("click NewBingoItem/overlay");
		Player.RunSeconds(3f);
		// A cell's mini pop-up lands inside the board's bounds.
		Player.Command("click bingoItems[0]/miniPopupButton");
		MiniPopupController miniPopups = UnityEngine.Object.FindObjectOfType<AncientBingoUI>().miniPopupController;
		float popUpY = miniPopups.activePopupList.Single().transform.position.y;
		// The low bound is the bottom-right marker's y and the high bound the top-left marker's y,
		// since screen-space y grows upward.
		Assert.InRange(popUpY, miniPopups.bottomRightBoundTrans.position.y, miniPopups.topLeftBoundTrans.position.y);
		Player.Command("click bingoContent/backButton");
		Player.RunSeconds(3f);
		Player.Command("click AncientScarabPopup(Clone)/closeButton");
		Player.RunSeconds(8f);
		// Once the tutorial pop-ups close, the first monthly event counts as available and event
		// bugs spawn on their own.
		Assert.True(TutorialManager.Instance.HasFirstMonthlyEventAvailable);
		Assert.True(EventBugManager.Instance.IsAutoSpawnEnabled);

		// A second restart checks that the scarab button is enabled from the saved state, not only
		// in the session that ran the tutorial.
		game.SaveGame(true, false, true);
		TestGame.Restart();
		TestGame.StartFromLoadingScreen();
		Player.RunSeconds(1f);
		Assert.True(UIManager.Instance.ancientScarabButton.IsEnabled);
	}

	[Fact]
	public void JadeBugsArePickedByTapsForExpAndALevelGivesABingoPoint()
	{
		MonthlyEvent("gene");
		JObject level = JObject.Parse(MonthlyLevelManager.Instance.GetSaveGameData());
		// Sets experience two short of the next level. One tapped bug brings it to one short,
		// which is asserted, and the second completes the level, adds a skill point and resets
		// experience to 0. If 50 were required: 48, then 49, then level and 0.
		level["Exp"] = MonthlyLevelManager.Instance.RequiredExpForNextLevel - 2;
		MonthlyLevelManager.Instance.LoadSaveGameData(46, level.ToString());
		int points = MonthlySkillManager.Instance.SkillPoints;

		EventBugManager.Instance.SpawnBug();
		Player.RunSeconds(1f);
		TapDrops("EventBug");
		Assert.Equal(MonthlyLevelManager.Instance.RequiredExpForNextLevel - 1, (int)MonthlyLevelManager.Instance.CurrentExp);
		EventBugManager.Instance.SpawnBug();
		Player.RunSeconds(1f);
		TapDrops("EventBug");
		Assert.Equal(points + 1, MonthlySkillManager.Instance.SkillPoints);
		Assert.Equal(0, (int)MonthlyLevelManager.Instance.CurrentExp);
	}

	[Fact]
	public void BurstOfJadeBugsCostsAHundredGemsAndIsRefusedWithFewer()
	{
		// The player holds no gems here, so confirming the burst opens the not-enough-gems pop-up
		// and spawning does not start.
		MonthlyEvent("gene");
		Player.Command("click ancientScarabButton");
		Player.RunSeconds(4f);
		Player.Command("click buyScarabButton");
		Player.Command("click PremiumBurstSpawnPopup(Clone)/yesButton");
		Player.Command("click PremiumBurstSpawnPopup(Clone)/confirmButton");
		Assert.True(ModesTests.IsOpen(PopUpType.NOT_ENOUGH_GEM));
		Assert.False(EventBugManager.Instance.IsPremiumSpawning);

		Player.Command("click NotEnoughGemPopUp(Clone)/closeButton");
		// Exactly 100 gems and a balance of 0 after the confirm show the burst costs all of them.
		GiveGems(100);
		Player.Command("click PremiumBurstSpawnPopup(Clone)/confirmButton");
		Player.RunSeconds(5f);
		Assert.True(EventBugManager.Instance.IsPremiumSpawning);
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
		// More than ten event bugs on screen show the burst spawned many at once.
		Assert.True(UnityEngine.Object.FindObjectsOfType<EventBug>().Length > 10);
	}

	[Fact]
	public void WarPhaseSummonsTheBeetleWhoseLaserHitsAndIsBoughtEarlyThenANewMonthSealsIt()
	{
		MonthlyEvent("gene");
		// The gene phase's first visit gives a point.
		Player.Command("click ancientScarabButton");
		Player.RunSeconds(5f);
		// One collected point after the first visit is the figure the next month is later compared
		// with.
		Assert.Equal(1, MonthlySkillManager.Instance.MonthlyCollectedSkillPoints);
		Player.Command("click AncientScarabPopup(Clone)/closeButton");
		Player.RunSeconds(5f);
		// Ending only the gene rows leaves the month's MONTHLY row running, which is the war
		// phase.
		MonthlyEvent("war");
		Player.Command("click ancientScarabButton");
		Player.RunSeconds(5f);
		Player.Command("click scarabTriggerButton");
		Player.RunSeconds(6f);
		// The trigger button grants the king mount while the war phase runs.
		Assert.True(KingMountManager.Instance.HasKingMount);
		Player.Command("click AncientScarabPopup(Clone)/closeButton");
		Player.RunSeconds(6f);

		Monster monster = MonsterSystem.Instance.ActiveMonster;
		BigNumber health = monster.CurrentHealth;
		Player.Command("click kingMount/button");
		Player.RunSeconds(1f);
		Assert.True(KingMountManager.Instance.IsAttacking);
		// The laser either lowers the stored monster's health or kills it, so that a new monster
		// is active.
		Assert.True(monster.CurrentHealth < health || monster != MonsterSystem.Instance.ActiveMonster);
		for (int i = 0; i < 60 && KingMountManager.Instance.IsAttacking; i++)
			Player.RunSeconds(1f);

		// Pressed again after the attack ends, the button offers the premium skill pop-up instead
		// of attacking.
		Player.Command("click kingMount/button");
		Assert.True(ModesTests.IsOpen(PopUpType.KINGMOUNT_PREMIUM_SKILL));
		Player.Command("click BuyKingMountSkillPopup(Clone)/yesButton");
		Player.Command("click BuyKingMountSkillPopup(Clone)/confirmButton");
		Assert.True(ModesTests.IsOpen(PopUpType.NOT_ENOUGH_GEM));
		Player.Command("click NotEnoughGemPopUp(Clone)/closeButton");
		// After the purchase the mount attacks again, and a balance from 1 to 99 shows a nonzero
		// cost below 100.
		GiveGems(100);
		Player.Command("click BuyKingMountSkillPopup(Clone)/yesButton");
		Player.Command("click BuyKingMountSkillPopup(Clone)/confirmButton");
		Assert.True(KingMountManager.Instance.IsAttacking);
		Assert.InRange((int)PlayerSystem.Instance.Gems, 1, 99);

		// The next month's war phase, before a point is collected.
		for (int i = 0; i < 60 && KingMountManager.Instance.IsAttacking; i++)
			Player.RunSeconds(1f);
		// A new month's MONTHLY row resets the collected points to 0, and with none collected the
		// trigger grants no mount.
		MonthlyEvent("next month");
		Assert.Equal(0, MonthlySkillManager.Instance.MonthlyCollectedSkillPoints);
		Player.Command("click ancientScarabButton");
		Player.RunSeconds(5f);
		Player.Command("click scarabTriggerButton");
		Player.RunSeconds(6f);
		Assert.False(KingMountManager.Instance.HasKingMount);
	}
}
