using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// What each test starts from: an empty save folder, an empty scene and none of the last test's plain singletons.
static class TestGame
{
	public static void Fresh()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
		Restart();
	}

	// The app closed and opened again on the same save folder.
	public static void Restart()
	{
		Player.Reset();
		SaveGameSystem.DestroyInstance();
		PlayerSystem.DestroyInstance();
		MonsterSystem.DestroyInstance();
		PlayerCreatureSystem.DestroyInstance();
		AutoCreatureSystem.DestroyInstance();
		SpecialCreatureSystem.DestroyInstance();
		// A new process: no listener of the last run's anti-cheat helper is left.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.onAlterationDetected = null;
	}

	// The start as a player makes it: the loading bar fills, then a tap starts the game.
	public static GameManager StartFromLoadingScreen()
	{
		SceneManager.LoadScene("Loading");
		Player.RunFrames(1);
		for (int i = 0; i < 60 && LoadingManager.Instance.loadingBarSprite.clipTopRight.x < 1f; i++) Player.RunSeconds(1f);
		Player.Command("tap 540 960");
		Player.RunSeconds(1f);
		return MonoSingleton<GameManager>.Instance;
	}
}
