using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameFlowTests
{
	public GameFlowTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
		Player.Reset();
		PlayerSystem.DestroyInstance();
		MonsterSystem.DestroyInstance();
		PlayerCreatureSystem.DestroyInstance();
		AutoCreatureSystem.DestroyInstance();
		SpecialCreatureSystem.DestroyInstance();
		SaveGameSystem.DestroyInstance();
	}

	static GameManager StartFromLoadingScreen()
	{
		SceneManager.LoadScene("Loading");
		Player.RunFrames(1);
		var loading = LoadingManager.Instance;
		for (int i = 0; i < 60 && loading.loadingBarSprite.clipTopRight.x < 1f; i++) Player.RunSeconds(1f);
		Player.Command("tap 540 960");
		Player.RunSeconds(1f);
		return MonoSingleton<GameManager>.Instance;
	}

	[Fact]
	public void TapAfterLoadingStartsTheMainGameWithAMonsterAndTapCrabs()
	{
		var game = StartFromLoadingScreen();
		Assert.Equal(GameManager.GameState.Normal, game.CurrentGameState);
		Assert.Equal(GameManager.GameMode.Normal, game.CurrentGameMode);
		Assert.True(SaveGameSystem.Instance.IsSaveEnabled);
		var monster = MonsterSystem.Instance.ActiveMonster;
		Assert.NotNull(monster);
		Assert.True(monster.gameObject.activeInHierarchy);

		Creature crab = null;
		MonoSingleton<CreatureSpawnManager>.Instance.OnPlayerCreatureSpawn += c => crab = c;
		Player.Command("tap 540 960");
		Assert.NotNull(crab);
	}

	[Fact]
	public void PrestigeGivesRelicsAndOnlyTheResetKindRestartsTheRun()
	{
		var game = StartFromLoadingScreen();
		var player = PlayerSystem.Instance;
		player.IncreaseProgress(99);
		int relics = FormulaCalculations.CalculateTotalRelicsAmount(AutoCreatureSystem.Instance.GetTotalLevels(), 100, MonoSingleton<ArtifactManager>.Instance.ArtifactsCount);
		Assert.True(relics > 0);

		game.Prestige(false);
		Player.RunSeconds(1f);
		Assert.InRange((int)player.Progress, 100, 110);
		Assert.Equal(relics, (int)player.Relics);
		Assert.Equal(1, player.PrestigeCount);

		game.Prestige(true);
		Player.RunSeconds(1f);
		Assert.Equal(1, (int)player.Progress);
		Assert.Equal(2 * relics, (int)player.Relics);
		Assert.Equal(2, player.PrestigeCount);
		Assert.NotNull(MonsterSystem.Instance.ActiveMonster);
	}
}
