/*
 * Starts each test on a fresh save folder and goes through the loading screen as a player does. It
 * then drives the crab upgrade row and checks gold, level and text.
 */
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
	public void CrabRowUpgradeButtonBuysALevelForGold()
	{
		// The first menu tab shows the creature upgrade list.
		Player.Command("click uiMenuTabButtons[0]");
		var list = UIManager.Instance.uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>();
		var row = list.layoutContainerSizer.layoutItems[0].gameObj.GetComponent<PlayerCreatureUpgradeListItem>();
		Assert.True(row.gameObject.activeInHierarchy);
		var player = PlayerSystem.Instance;
		int level = PlayerCreatureSystem.Instance.GetCrabUpgradeLevel();
		BigNumber cost = FormulaCalculations.CalculatePlayerCreatureUpgradeCost(PlayerCreatureSystem.Instance.CreatureSlots[0], level);
		// Exactly the upgrade cost is added to both gold and displayed gold, so the button can be
		// afforded.
		player.AddGold(cost);
		player.AddDisplayedGold(cost);
		BigNumber gold = player.Gold;

		row.upgradeButton.GetUIItem().SimulateClick();
		Player.RunFrames(2);
		Assert.Equal(level + 1, PlayerCreatureSystem.Instance.GetCrabUpgradeLevel());
		// Gold drops by the rounded cost, not by the raw one.
		Assert.True(player.Gold == gold - BigNumber.Round(cost));
		Assert.Contains((level + 1).ToString(), row.levelText.text);
	}
}
