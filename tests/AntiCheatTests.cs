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
		Assert.NotNull(AntiCheatHelper.Instance);
		SaveGameSystem.Instance.SetSaveData("{\"VERSION\":\"1\"}");
		Assert.Equal("{\"VERSION\":\"1\"}", SaveGameSystem.Instance.GetSaveData());
		Assert.Empty(PlayerSystem.Instance.GetCheatAttempts());

		PlayerPrefs.SetString("GAMEDATA", "{\"VERSION\":\"1\",\"Player\":\"{}\"}");
		SaveGameSystem.Instance.GetSaveData();
		Assert.Equal(new[] { "SaveFileEdit" }, PlayerSystem.Instance.GetCheatAttempts());
	}
}
