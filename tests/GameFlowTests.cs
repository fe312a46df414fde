/*
 * Plays the main game from the loading screen after a fresh start in the constructor. The tests
 * check the initial state, a tap spawning a crab, and how the two kinds of prestige treat
 * progress, relics and custom-crab bonuses. After each prestige, eight simulated seconds pass
 * before its results are read.
 */
using UnityEngine;
using Xunit;

public class GameFlowTests
{
	public GameFlowTests()
	{
		TestGame.Fresh();
	}

	[Fact]
	public void TapAfterLoadingStartsTheMainGameWithAMonsterAndTapCrabs()
	{
		var game = TestGame.StartFromLoadingScreen();
		Assert.Equal(GameManager.GameState.Normal, game.CurrentGameState);
		Assert.Equal(GameManager.GameMode.Normal, game.CurrentGameMode);
		Assert.True(SaveGameSystem.Instance.IsSaveEnabled);
		var monster = MonsterSystem.Instance.ActiveMonster;
		Assert.NotNull(monster);
		Assert.True(monster.gameObject.activeInHierarchy);

		Creature crab = null;
		// The spawn event assigns crab, so a non-null value after the tap shows that the tap
		// spawned a player creature.
		MonoSingleton<CreatureSpawnManager>.Instance.OnPlayerCreatureSpawn += c => crab = c;
		Player.Command("tap 540 960");
		Assert.NotNull(crab);
	}

	[Fact]
	public void PrestigeGivesRelicsAndOnlyTheResetKindRestartsTheRun()
	{
		var game = TestGame.StartFromLoadingScreen();
		var player = PlayerSystem.Instance;
		player.IncreaseProgress(99);
		// The expected relics are computed before the prestige with 100 as the progress argument.
		// That matches the 99 added here to the starting 1 that the reset kind later returns to.
		int relics = FormulaCalculations.CalculateTotalRelicsAmount(AutoCreatureSystem.Instance.GetTotalLevels(), 100, MonoSingleton<ArtifactManager>.Instance.ArtifactsCount);
		Assert.True(relics > 0);

		game.Prestige(false);
		Player.RunSeconds(8f);
		// Prestige(false) keeps the run going: progress stays between 100 and 110, and the relics
		// credited equal the precomputed amount.
		Assert.InRange((int)player.Progress, 100, 110);
		Assert.Equal(relics, (int)player.Relics);
		Assert.Equal(1, player.PrestigeCount);

		game.Prestige(true);
		Player.RunSeconds(8f);
		// Prestige(true) sends progress back to 1 and adds the same relic amount again, so the
		// total is double.
		Assert.Equal(1, (int)player.Progress);
		Assert.Equal(2 * relics, (int)player.Relics);
		Assert.Equal(2, player.PrestigeCount);
		Assert.NotNull(MonsterSystem.Instance.ActiveMonster);
	}

	[Fact]
	public void PrestigeKeepsTheCustomCrabsPartBonusesCountedOnce()
	{
		var game = TestGame.StartFromLoadingScreen();
		var customCreatures = MonoSingleton<CustomCreatureManager>.Instance;
		var stats = MonoSingleton<GlobalStatSystem>.Instance;
		customCreatures.UnlockPlayerCustomCreature();
		int damageIncrease = stats.CustomCreatureDamageIncrease;
		Assert.True(damageIncrease > 0);

		game.Prestige(true);
		Player.RunSeconds(8f);
		// Equipping the body it wears applies the parts' bonuses again.
		customCreatures.EquipPart(customCreatures.GetAllPartsDictionary()[customCreatures.PlayerCustomCreatureData.bodyPartSettings.shortKey]);
		// The increase after re-equipping equals the one before the prestige, so the part bonuses
		// are not added twice.
		Assert.Equal(damageIncrease, stats.CustomCreatureDamageIncrease);
	}
}
