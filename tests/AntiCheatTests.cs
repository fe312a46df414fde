using UnityEngine;
using Xunit;

public class AntiCheatTests
{
	public AntiCheatTests()
	{
		TestGame.Fresh();
	}

	[Fact]
	public void KeyHashOfThisBuildIsRecordedAsCheatAttempt()
	{
		AntiCheatHelper.Instance.CheckAll();
		Assert.Equal(new[] { "KeyHashDiff" }, PlayerSystem.Instance.GetCheatAttempts());
		Assert.True(PlayerSystem.Instance.IsCheater);
	}

	[Fact]
	public void SaveEditedBehindObscuredPrefsIsRecordedAsCheatAttempt()
	{
		// The game's own save reads back unreported.
		TestGame.StartFromLoadingScreen();
		MonoSingleton<GameManager>.Instance.SaveGame(true);
		TestGame.Restart();
		TestGame.StartFromLoadingScreen();
		Assert.DoesNotContain("SaveFileEdit", PlayerSystem.Instance.GetCheatAttempts());

		// Written over by hand, it is reported as the loading screen reads it.
		PlayerPrefs.SetString("GAMEDATA", "{\"VERSION\":\"1\",\"Player\":\"{}\"}");
		TestGame.Restart();
		TestGame.StartFromLoadingScreen();
		Assert.Contains("SaveFileEdit", PlayerSystem.Instance.GetCheatAttempts());
	}
}
