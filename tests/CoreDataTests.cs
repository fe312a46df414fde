/*
 * Tests BigNumber arithmetic and rounding beyond the range of double, along with its JSON round
 * trip. It also covers the monster health curve from FormulaSettings, saving and reloading gold
 * through SaveGameSystem, and reading a save from before version 10.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class CoreDataTests
{
	public CoreDataTests()
	{
		TestGame.Fresh();
	}

	[Fact]
	public void BigNumberGoesPastDoubleAndSurvivesSaveData()
	{
		// double.MaxValue is about 1.8e308, and multiplying by 1e8 gives about 1.8e316, so the
		// exponent is 316.
		BigNumber big = new BigNumber(double.MaxValue) * (BigNumber)100000000;
		Assert.Equal(316, big.Exponent);
		Assert.True(big > new BigNumber(double.MaxValue));
		Assert.Equal(big, big * 2 - big);
		// At exponent 316 an added 1 is lost to precision, so the sum equals the original.
		Assert.Equal(big, big + 1);
		Assert.True(-big < BigNumber.ONE);
		Assert.Equal("1.2300e406", new BigNumber(1.23, 406).ToString(4));
		Assert.Equal(new BigNumber(2), BigNumber.Floor(new BigNumber(2.7)));
		Assert.Equal(new BigNumber(3), BigNumber.Round(new BigNumber(2.7)));

		var json = JsonConvert.SerializeObject(new PlayerSystemSaveData { Gold = big, OfflineGold = BigNumber.ONE });
		var loaded = JsonConvert.DeserializeObject<PlayerSystemSaveData>(json);
		Assert.Equal(big, loaded.Gold);
		// A default BigNumber equals ZERO, so an unset field reads as zero.
		Assert.Equal(default(BigNumber), BigNumber.ZERO);
		ObscuredBigNumber obscured = big;
		Assert.Equal(big, JsonConvert.DeserializeObject<ObscuredBigNumber>(JsonConvert.SerializeObject(obscured)).ToBigNumber());
	}

	[Fact]
	public void MonsterHealthFollowsFormulaSettingsCurve()
	{
		var vars = FormulaSettings.Instance.monsterHealthVars;
		// Level 3 gives x·y², so each level up to curveLvl multiplies by y; the two levels past
		// curveLvl multiply by z each.
		int past = vars.curveLvl + 2;
		Assert.Equal(BigNumber.Round(vars.x * Math.Pow(vars.y, 2)), FormulaCalculations.CalculateMonsterHealth(3, Monster.Type.Normal));
		Assert.Equal(BigNumber.Round(vars.x * Math.Pow(vars.y, 2) * vars.bossMultiplier), FormulaCalculations.CalculateMonsterHealth(3, Monster.Type.Boss));
		var expected = new BigNumber(vars.x) * new BigNumber(Math.Pow(vars.y, vars.curveLvl - 1)) * Math.Pow(vars.z, 2);
		Assert.Equal(BigNumber.Round(expected).ToString(6), FormulaCalculations.CalculateMonsterHealth(past, Monster.Type.Normal).ToString(6));
	}

	[Fact]
	public void PlayerGoldIsSavedAndLoadedBySaveGameSystem()
	{
		// The data version is set to 50 both before saving and after the rebuild, so the load
		// reads data of the version that was written.
		SaveGameSystem.Instance.CurrentGameDataVersion = 50;
		SaveGameSystem.Instance.IsSaveEnabled = true;
		var gold = new BigNumber(4.5, 320);
		PlayerSystem.Instance.AddGold(gold);
		PlayerSystem.Instance.GetSaveGameData(); // registers the systems it reads, as the game's loading does
		SaveGameSystem.Instance.SaveGame();

		// Destroying both singletons drops the gold held in memory, and the fresh PlayerSystem
		// starts at zero, so any gold after LoadGame comes from the save.
		PlayerSystem.DestroyInstance();
		SaveGameSystem.DestroyInstance();
		SaveGameSystem.Instance.CurrentGameDataVersion = 50;
		Assert.Equal(BigNumber.ZERO, PlayerSystem.Instance.Gold.ToBigNumber());
		Assert.True(SaveGameSystem.Instance.LoadGame());
		Assert.Equal(gold, PlayerSystem.Instance.Gold.ToBigNumber());
	}

	[Fact]
	public void SaveFromBeforeVersion10ReadsDoubleGold()
	{
		// At version 9, gold is stored as a plain double, 1.5E+300, and is read back as a
		// BigNumber equal to 1.5e300.
		var data = PlayerSystem.ParseSaveData(9, "{\"Name\":\"Crab\",\"Gold\":1.5E+300,\"Gem\":7}");
		Assert.Equal(new BigNumber(1.5, 300), data.Gold);
		Assert.Equal(7, data.Gem);
		Assert.Equal("Crab", data.Name);
	}
}
