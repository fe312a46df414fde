/*
 * Plays the daily dungeon and the tournament through scripted commands from a fresh game, without
 * skipping the tutorial. IsOpen and Tap are internal, so other test classes share them.
 * TapFireflies repeatedly finds a landed firefly and taps its screen position. EnterDungeon and
 * JoinTournament replay the button sequence that reaches each mode. AsHonestPlayer clears the
 * cheater state locally and in the local server's users, and tournament tests call it before
 * JoinTournament so that the join goes through.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine;
using Xunit;
using PopUpType = PopUpManager.PopUpType;

// The daily dungeon and the tournament, played from the loading screen with the start's commands.
public class ModesTests
{
	readonly GameManager game;

	public ModesTests()
	{
		TestGame.Fresh();
		game = TestGame.StartFromLoadingScreen();
	}

	/// <summary>
	/// Reads activeSelf, the pop-up object's own flag, so a pop-up counts as open even if a parent
	/// is inactive.
	/// </summary>
	internal static bool IsOpen(PopUpType type)
	{
		return PopUpManager.Instance.GetPopUp(type).gameObject.activeSelf;
	}

	/// <summary>
	/// Converts a world position to screen pixels. The invariant culture keeps a "." decimal point,
	/// so "tap 312.5 640" is formatted the same under any locale.
	/// </summary>
	internal static void Tap(Vector3 world)
	{
		Vector3 at = Camera.main.WorldToScreenPoint(world);
		Player.Command(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
	}

	// The build's key hash flags every started game; a test plays as the honest player the check lets through.
	internal static void AsHonestPlayer()
	{
		// Clears the local flag, removes as many attempts as are recorded (all of them), and
		// resets the server flag on every _User row.
		PlayerSystem.Instance.IsCheater = false;
		PlayerSystem.Instance.RemoveCheatAttempts(PlayerSystem.Instance.GetCheatAttempts());
		foreach (JObject user in LocalServer.Rows("_User")) user["isCheaterServer"] = false;
	}

	// Taps each firefly that has landed, as the player does, until the fight is decided.
	static void TapFireflies(Func<bool> until)
	{
		// Bounded at 4000 passes. Each pass taps the first bug whose first BoxCollider2D is
		// enabled, or advances one frame when none is. If until is already true, nothing is
		// tapped.
		for (int frame = 0; frame < 4000 && !until(); frame++)
		{
			LightningBug bug = UnityEngine.Object.FindObjectsOfType<LightningBug>().FirstOrDefault(b => b.GetComponentsInChildren<BoxCollider2D>()[0].enabled);
			if (bug != null) Tap(bug.transform.position);
			else Player.RunFrames(1);
		}
	}

	static void EnterDungeon()
	{
		// Raises progress by exactly the settings' requirement, which is what enables the dungeon
		// button.
		PlayerSystem.Instance.IncreaseProgress(FormulaSettings.Instance.gameVars.dailyDungeonProgressRequirement);
		Player.Command("click dailyDungeonButton");
		Player.Command("click fightButton");
		Player.RunSeconds(3f);
	}

	[Fact]
	public void DungeonButtonComesWithItsDistanceAndTappedFirefliesBeatTheBoss()
	{
		Assert.False(UIManager.Instance.dailyDungeonButton.IsEnabled);
		EnterDungeon();
		Assert.True(UIManager.Instance.dailyDungeonButton.IsEnabled);
		Monster boss = UnityEngine.Object.FindObjectsOfType<Monster>().Single(m => m.type == Monster.Type.DailyBoss);
		// The boss starts at the first entry of dailyDungeonHealth.
		Assert.Equal(FormulaSettings.Instance.monsterHealthVars.dailyDungeonHealth[0], boss.CurrentHealth.ToDouble());

		TapFireflies(() => IsOpen(PopUpType.DAILY_DUNGEON_WIN));
		Assert.True(IsOpen(PopUpType.DAILY_DUNGEON_WIN));
		// The first win counts one consecutive day.
		Assert.Equal(1, DailyDungeonManager.Instance.ConsecutiveDays);
		Assert.True(DailyDungeonManager.Instance.IsBossDefeated);
	}

	[Fact]
	public void LostFightIsRevivedByAnAdAndTheCooldownSkippedByAnother()
	{
		EnterDungeon();
		// Stops tapping as soon as the fight starts, so the 33 idle seconds let the boss win.
		TapFireflies(() => DailyDungeonGameManager.Instance.CurrentGameState == DailyDungeonGameManager.GameState.Started);
		Player.RunSeconds(33f);
		Assert.True(IsOpen(PopUpType.DAILY_DUNGEON_FAIL));
		Player.Command("click fightAgainButton");
		Player.RunSeconds(1f);
		TapFireflies(() => DailyDungeonGameManager.Instance.CurrentGameState == DailyDungeonGameManager.GameState.Started);
		// After the revive, tapping resumes, and the boss must end below its starting health, so
		// damage dealt is kept.
		Assert.True(DailyDungeonManager.Instance.BossCurrentHealth.ToDouble() < FormulaSettings.Instance.monsterHealthVars.dailyDungeonHealth[0]);

		// Idle again until the fight ends, then leaving returns to the dungeon pop-up with the
		// dungeon on cooldown.
		Player.RunSeconds(31f);
		Player.Command("click leaveButton");
		Player.RunSeconds(4f);
		Assert.True(IsOpen(PopUpType.DAILY_DUNGEON));
		Assert.False(DailyDungeonManager.Instance.IsAvailable);
		Player.Command("click fightButton");
		// During the cooldown the fight button keeps the pop-up open, and only the ad closes it
		// and resets the state to PreGame.
		Assert.True(IsOpen(PopUpType.DAILY_DUNGEON));
		Player.Command("click watchAdButton");
		Player.RunSeconds(3f);
		Assert.False(IsOpen(PopUpType.DAILY_DUNGEON));
		Assert.Equal(DailyDungeonGameManager.GameState.PreGame, DailyDungeonGameManager.Instance.CurrentGameState);
	}

	[Fact]
	public void StreakRewardIsDoubledByAnAdAndCollected()
	{
		EnterDungeon();
		TapFireflies(() => IsOpen(PopUpType.DAILY_DUNGEON_WIN));
		Player.RunSeconds(1f);
		Player.Command("click DailyDungeonBattleWinPopUp(Clone)/uiItem");
		Player.RunSeconds(4f);
		Assert.True(IsOpen(PopUpType.DAILY_DUNGEON_REWARD));
		// Left for later: the app closes (the win saved the reward), and the next start offers it again.
		TestGame.Restart();
		TestGame.StartFromLoadingScreen();
		Assert.True(IsOpen(PopUpType.DAILY_DUNGEON_REWARD));
		Player.Command("click watchAdButton");
		Player.RunSeconds(2f);
		Player.Command("click collectAdRewardButton");
		// The streak reward of 10 gems doubled by the ad gives 20, and the uncollected reward is
		// then cleared.
		Assert.Equal(2 * 10, (int)PlayerSystem.Instance.Gems);
		Assert.Null(DailyDungeonManager.Instance.UncollectedReward);
	}

	/// <summary>
	/// Opens the tournament, joins, and prestiges through the tournament button, then waits eight
	/// seconds for the new run.
	/// </summary>
	static void JoinTournament()
	{
		Player.Command("click joinTournamentButton");
		Player.RunSeconds(1f);
		Player.Command("click joinButton");
		Player.Command("click tournamentPrestigeButton");
		Player.RunSeconds(8f);
	}

	[Fact]
	public void JoinAndPrestigeButtonsEnterATournamentRunUnlessFlagged()
	{
		// Before the check has reported it, the join carries the build's cheat attempt and is refused.
		JoinTournament();
		Assert.True(IsOpen(PopUpType.CHEATER));
		Assert.False(TournamentManager.Instance.HasTournamentRoomId);
		Player.Command("click PopUp(Clone)/closeButton");

		// Signed in from the settings, the build's key hash is reported by the minute's cheat check.
		foreach (string name in new[] { "settingsMenuButton", "ShowSettingsPopUp", "gameServiceLoginButton" }) Player.Command("click " + name);
		Player.RunSeconds(61f);
		Player.Command("click SettingsPopUp(Clone)/closeButton");
		Player.Command("click MenuPopUp(Clone)/closeButton");
		JoinTournament();
		Assert.True(IsOpen(PopUpType.CHEATER));
		Assert.False(TournamentManager.Instance.HasTournamentRoomId);

		Player.Command("click PopUp(Clone)/closeButton");
		AsHonestPlayer();
		JoinTournament();
		Assert.Equal(TournamentManager.PlayerStatus.Joined, TournamentManager.Instance.CurrentPlayerStatus);
		// A successful join includes the tournament prestige, so the count is exactly 1 and the
		// server holds one player row.
		Assert.Equal(1, PlayerSystem.Instance.PrestigeCount);
		Assert.Single(LocalServer.Rows("TournamentRoomPlayers"));
	}

	[Fact]
	public void JoinedPlayerFollowsTheRankingAndTiersThenLeaves()
	{
		AsHonestPlayer();
		JoinTournament();
		Player.Command("click EntryGiftPopUp(Clone)/closeButton");
		Player.Command("click joinTournamentButton");
		Player.RunSeconds(2f);
		TournamentLeaderboardItem row = UnityEngine.Object.FindObjectsOfType<TournamentLeaderboardItem>().Single();
		// With the player alone in the room, the single leaderboard row is ranked first.
		Assert.Equal("1.", row.rankText.text);
		Assert.True(TournamentManager.Instance.RankingsList.Single().isSamePlayer);
		var popUp = (TournamentPopUp)PopUpManager.Instance.GetPopUp(PopUpType.TOURNAMENT);
		string progress = string.Format("{0} / {1}", MissionManager.Instance.TournamentMission.CurrentProgress, MissionManager.Instance.TournamentMission.Target);
		// The expected text is the mission's localized description filled with "current / target".
		// A raw "mission_" key would mean the lookup failed.
		Assert.Equal(string.Format(((TournamentMissionData)MissionManager.Instance.TournamentMission.Data).descriptionKey.GetText(), progress), popUp.missionProgressText.text);
		Assert.DoesNotContain("mission_", popUp.missionProgressText.text);

		// While it runs, the result's claim and the join view's button are hidden with their views.
		Player.Command("click claimRewardButton");
		Player.Command("click joinButton");
		// Neither hidden button does anything: no gems arrive and the prestige pop-up stays
		// closed.
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
		Assert.False(IsOpen(PopUpType.TOURNAMENT_PRESTIGE));

		Player.Command("click tierInfoButtons[0]");
		var tiers = (TournamentTierInfoPopUp)PopUpManager.Instance.GetPopUp(PopUpType.TOURNAMENT_TIER_INFO);
		// The trophy text at index 1 of the tier info is expected to read 200.
		Assert.Equal("200", tiers.trophiesTexts[1].text);
		Player.Command("click TournamentTierInfoPopUp(Clone)/closeButton");

		Player.Command("click leaveButton");
		Player.Command("click yesButton");
		Assert.Equal(TournamentManager.PlayerStatus.Left, TournamentManager.Instance.CurrentPlayerStatus);
		// Leaving also marks the local server's player row as left.
		Assert.True((bool)LocalServer.Rows("TournamentRoomPlayers").Single()["left"]);
		Assert.False(IsOpen(PopUpType.TOURNAMENT));
	}

	[Fact]
	public void EntryGiftThenThePrizeClaimedAfterTheEndPromotesToTheNextTier()
	{
		AsHonestPlayer();
		JoinTournament();
		Assert.True(IsOpen(PopUpType.ENTRY_GIFT));
		Player.Command("click EntryGiftPopUp(Clone)/claimButton");
		// The entry gift alone gives 10 skill points.
		Assert.Equal(10, (int)SkillManager.Instance.SkillPoints);

		// A day later the tournament is over; the player, one prize short of the second tier, claims it.
		TournamentManager tournament = TournamentManager.Instance;
		// Edits the tournament save JSON so that the tournament ended an hour ago and the player's
		// part two hours ago, with 190 trophies, then loads it back.
		JObject state = JObject.Parse(tournament.GetSaveGameData());
		state["End"] = DateTime.UtcNow.AddHours(-1);
		state["PlayerEnd"] = DateTime.UtcNow.AddHours(-2);
		state["Trophies"] = 190;
		tournament.LoadSaveGameData(46, state.ToString());
		Player.Command("click joinTournamentButton");
		Player.RunSeconds(2f);
		Player.Command("click claimRewardButton");
		Player.RunSeconds(6f);
		// Claiming pays 100 gems, clears the room and moves the player to tier 2.
		Assert.Equal(100, (int)PlayerSystem.Instance.Gems);
		Assert.False(tournament.HasTournamentRoomId);
		Assert.Equal(2, tournament.GetCurrentTierSettings().tier);

		Assert.True(IsOpen(PopUpType.TOURNAMENT_TIER_PROMOTION));
		Player.Command("click TournamentTierPromotionPopUp(Clone)/claimButton");
		Assert.Equal(200, (int)PlayerSystem.Instance.Gems);
		// The promotion adds another 100 gems, for 200 in total, and the skill points reach 10 + 3
		// + 2 = 15.
		Assert.Equal(10 + 3 + 2, (int)SkillManager.Instance.SkillPoints);
	}
}
