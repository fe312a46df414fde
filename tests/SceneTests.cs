/*
 * Checks the game once the scene has started through the loading screen: the daily dungeon's boss
 * appears only after its transition, a save of the current version loads back after a restart, and
 * a numbered click reaches the shop's Nth row.
 */
using UnityEngine;
using Xunit;

// The start as the scene joins it: effects, the saved version, buttons wired by name, drops and the list rows.
public class SceneTests
{
	public SceneTests()
	{
		TestGame.Fresh();
		TestGame.StartFromLoadingScreen();
	}

	[Fact]
	public void DailyDungeonFightBeginsOnceTheSceneTransitionHasPlayed()
	{
		PlayerSystem.Instance.IncreaseProgress(FormulaSettings.Instance.gameVars.dailyDungeonProgressRequirement);
		Player.Command("click dailyDungeonButton");
		Player.Command("click fightButton");
		// Just after the fight is chosen no daily boss exists yet; three seconds let the
		// transition play.
		Assert.DoesNotContain(Object.FindObjectsOfType<Monster>(), m => m.type == Monster.Type.DailyBoss);
		Player.RunSeconds(3f);
		Assert.Contains(Object.FindObjectsOfType<Monster>(), m => m.type == Monster.Type.DailyBoss);
	}

	[Fact]
	public void SaveOfTheCurrentVersionLoadsBackItsIdolQuestAndCoopUnlock()
	{
		MonoSingleton<TutorialManager>.Instance.SkipTutorial();
		MonoSingleton<IdolQuestManager>.Instance.ObtainQuest();
		// Saved at once, then the restart loads this save.
		GameManager.Instance.SaveGame(true);

		TestGame.Restart();
		TestGame.StartFromLoadingScreen();
		Assert.True(MonoSingleton<TutorialManager>.Instance.HasCoopUnlocked);
		Assert.Equal(IdolQuestManager.IdolQuests.GoldenRayIdol, MonoSingleton<MissionManager>.Instance.idolQuestActivated);
	}

	[Fact]
	public void ClickReachesTheNthRowOfTheShop()
	{
		PlayerSystem.Instance.AddGems(100);
		PlayerSystem.Instance.AddDisplayedGems(100);
		Player.Command("click uiMenuTabButtons[4]");
		Player.Command("click buyWithGemButton 3");
		// 100 gems less the third row's price leave 60.
		Assert.Equal(60, (int)PlayerSystem.Instance.Gems);
	}
}
