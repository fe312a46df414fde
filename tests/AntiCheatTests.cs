using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AntiCheatTests
{
	public AntiCheatTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
		Player.Reset();
		PlayerSystem.DestroyInstance();
		SaveGameSystem.DestroyInstance();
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
		Assert.NotNull(AntiCheatHelper.Instance);
		SaveGameSystem.Instance.SetSaveData("{\"VERSION\":\"1\"}");
		Assert.Equal("{\"VERSION\":\"1\"}", SaveGameSystem.Instance.GetSaveData());
		Assert.Empty(PlayerSystem.Instance.GetCheatAttempts());

		PlayerPrefs.SetString("GAMEDATA", "{\"VERSION\":\"1\",\"Player\":\"{}\"}");
		SaveGameSystem.Instance.GetSaveData();
		Assert.Equal(new[] { "SaveFileEdit" }, PlayerSystem.Instance.GetCheatAttempts());
	}
}
