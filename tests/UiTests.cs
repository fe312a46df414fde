using System;
using UnityEngine;
using Xunit;

public class UiTests
{
	public UiTests()
	{
		TestGame.Fresh();
		TestGame.StartFromLoadingScreen();
	}

	[Fact]
	public void ArtifactPopUpShowsTheArtifactAndItsUpgradeSpendsRelics()
	{
		Artifact artifact = MonoSingleton<ArtifactManager>.Instance.BuyArtifact(1);
		UIManager.Instance.DisplayArtifact(artifact);
		var popUp = (ArtifactPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ARTIFACT_DETAILS);
		Assert.True(popUp.gameObject.activeSelf);
		Assert.Equal(artifact.Name, popUp.nameText.text);
		Assert.Equal(artifact.GetStats(true)[0].GetDescription(true), popUp.statsText[0].text);

		int cost = FormulaCalculations.CalculateUpgradeArtifactCost(1, artifact.CostFactorX, artifact.CostFactorY);
		PlayerSystem.Instance.AddRelics(-PlayerSystem.Instance.Relics);
		popUp.upgradeButton.GetUIItem().SimulateClick();
		Assert.Equal(1, (int)artifact.Level);
		PlayerSystem.Instance.AddRelics(cost);
		PlayerSystem.Instance.AddDisplayedRelics(cost);
		popUp.upgradeButton.GetUIItem().SimulateClick();
		Assert.Equal(2, (int)artifact.Level);
		Assert.Equal(0, (int)PlayerSystem.Instance.Relics);
	}

	[Fact]
	public void CrabRowUpgradeButtonBuysALevelForGold()
	{
		Player.Command("click uiMenuTabButtons[0]");
		var list = UIManager.Instance.uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>();
		var row = list.layoutContainerSizer.layoutItems[0].gameObj.GetComponent<PlayerCreatureUpgradeListItem>();
		Assert.True(row.gameObject.activeInHierarchy);
		var player = PlayerSystem.Instance;
		int level = PlayerCreatureSystem.Instance.GetCrabUpgradeLevel();
		BigNumber cost = FormulaCalculations.CalculatePlayerCreatureUpgradeCost(PlayerCreatureSystem.Instance.CreatureSlots[0], level);
		player.AddGold(cost);
		player.AddDisplayedGold(cost);
		BigNumber gold = player.Gold;

		row.upgradeButton.GetUIItem().SimulateClick();
		Player.RunFrames(2);
		Assert.Equal(level + 1, PlayerCreatureSystem.Instance.GetCrabUpgradeLevel());
		Assert.True(player.Gold == gold - BigNumber.Round(cost));
		Assert.Contains((level + 1).ToString(), row.levelText.text);
	}
}
