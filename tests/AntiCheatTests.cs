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

	[Fact]
	public void SpeedCheckCountsNothingForAnHonestClockOnlineOrOffline()
	{
		var detector = new GameObject("SpeedHackDetector").AddComponent<CustomSpeedHackDetector>();
		detector.threshold = 2;
		// Frames run as fast as the wall clock, as on a phone, for a few seconds of checks.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < 5)
		{
			if (Time.realtimeSinceStartup < clock.Elapsed.TotalSeconds) Player.RunFrames(1);
			else System.Threading.Thread.Sleep(5);
		}
		Assert.Equal(0, detector.hacksDetected);

		// Then the server can't be reached for five minutes of play.
		Parse.ParseClient.Initialize(new Parse.ParseClient.Configuration { Server = "https://unreachable.example/parse" });
		try
		{
			Player.RunSeconds(300f);
		}
		finally
		{
			Parse.ParseClient.Initialize(new Parse.ParseClient.Configuration());
		}
		Assert.Equal(0, detector.hacksDetected);
	}
}
