/*
 * Plays the game's progression from the UI: each test starts a fresh game through the loading
 * screen, then issues Player commands that click, tap or drag named objects and advances time,
 * asserting on the singletons behind the screen. The helpers add gold to the real and displayed
 * totals, repeat a command, or skip the tutorials so that the later tests begin past them.
 * Repeated presses of the first crab's upgrade button raise its level to the points where tabs and
 * buttons open.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Abilities, burrow crab, prestige, skill tree, gene lab, creature details, artifacts, tutorials, bosses
// and queens, each played from the screen and buttons a player uses.
public class ProgressionTests
{
	/// <summary>
	/// The first row's upgrade button; each press raises the first crab one level while the gold
	/// lasts.
	/// </summary>
	const string CrabUpgrade = "click layoutContainerSizer/listItemTemplate(Clone)/upgradeButton";

	/// <summary>
	/// Set once per test in the constructor, after the loading screen has created the player
	/// system.
	/// </summary>
	readonly PlayerSystem player;

	public ProgressionTests()
	{
		TestGame.Fresh();
		TestGame.StartFromLoadingScreen();
		player = PlayerSystem.Instance;
	}

	// A new player's intro and welcome message.
	void Welcome()
	{
		// 45 seconds cover the intro before the welcome message's close button is there to click.
		Player.RunSeconds(45);
		Player.Command("click closeButton");
	}

	void Gold(BigNumber amount)
	{
		// Raises the gold and the displayed gold by the same amount so the two stay in step.
		player.AddGold(amount);
		player.AddDisplayedGold(amount);
	}

	void Commands(string command, int times)
	{
		// Issues the command the given number of times; zero or fewer issues none.
		for (int i = 0; i < times; i++) Player.Command(command);
	}

	// A player who has done the early tutorials, for the jobs that come later.
	void PastTheTutorials()
	{
		MonoSingleton<TutorialManager>.Instance.SkipTutorial();
	}

	[Fact]
	public void TutorialStepsEndWhenThePlayerUsesTheRowsOwnButtons()
	{
		Welcome();
		var tutorials = MonoSingleton<TutorialManager>.Instance;
		Gold(new BigNumber(1e6));
		Player.RunSeconds(1);
		Player.Command(CrabUpgrade);
		Assert.True(tutorials.HasUpgradedFirstCrab);
		// The crab starts at level 1, so a single press leaves it at 2.
		Assert.Equal(2, PlayerCreatureSystem.Instance.GetCrabUpgradeLevel());

		Player.Command("click uiMenuTabButtons[1]");
		Player.Command("click scrollableArea/contentContainer/listItemTemplate(Clone)/upgradeButton");
		Assert.True(tutorials.HasUnlockedFirstQueen);

		Player.Command("click uiMenuTabButtons[0]");
		// Eight more presses take the crab from 2 to 10, after which the abilities tab's first row
		// can be bought.
		Commands(CrabUpgrade, 8);
		Player.Command("click uiMenuTabButtons[2]");
		Player.Command("click contentContainer/listItemTemplate(Clone)/upgradeButton");
		Assert.True(tutorials.HasUnlockedFirstPowerUp);

		Player.Command("click uiMenuTabButtons[0]");
		// Fifteen more presses take the crab from 10 to 25, where the evolve button is used.
		Commands(CrabUpgrade, 15);
		Assert.False(tutorials.HasFirstEvolution);
		Player.Command("click evolveButton");
		Player.RunSeconds(1);
		Player.Command("click evolutionChoices[0]/uiItem");
		Assert.True(tutorials.HasFirstEvolution);
		// The one chosen evolution is recorded on the first crab slot.
		Assert.Single(((PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[0]).EvolutionSelections);
	}

	[Fact]
	public void BossTimerHintWaitsWhileTheFirstQueenTutorialGuidesThePlayer()
	{
		Welcome();
		var tutorials = MonoSingleton<TutorialManager>.Instance;
		Gold(new BigNumber(1e6));
		Player.RunSeconds(1);
		Player.Command(CrabUpgrade);
		// After the first crab upgrade the queen tutorial's overlay is up.
		Assert.True(tutorials.tutorialOverlay.activeSelf);

		// A boss runs out of time while the queen tutorial waits for its tab.
		player.IncreaseProgress(8);
		var monster = MonsterSystem.Instance.ActiveMonster;
		monster.ReceiveDamage(monster.CurrentHealth);
		// 50 seconds outlast the mini-boss's timer, so the normal monster returns while the queen
		// tutorial is still waiting for its tab.
		Player.RunSeconds(50);
		Assert.Equal(Monster.Type.Normal, MonsterSystem.Instance.ActiveMonster.type);
		// The queen tutorial keeps its arrow, and the boss-timer hint is not counted as shown.
		Assert.True(tutorials.tutorialArrowTransform.gameObject.activeSelf);
		Assert.False(tutorials.HasFirstBossTimerExpired);

		Player.Command("click uiMenuTabButtons[1]");
		Player.Command("click scrollableArea/contentContainer/listItemTemplate(Clone)/upgradeButton");
		Assert.True(tutorials.HasUnlockedFirstQueen);
		// Buying the first queen ends that tutorial and takes the overlay down.
		Assert.False(tutorials.tutorialOverlay.activeSelf);
	}

	[Fact]
	public void CrabDetailsShowItsEvolutionStages()
	{
		PastTheTutorials();
		Player.Command("click upgradeMenuButton");
		// Clicking the row itself, not its upgrade button, opens the crab's details pop-up.
		Player.Command("click layoutContainerSizer/listItemTemplate(Clone)/listItem");
		var popUp = (PlayerCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.PLAYER_CREATURE_DETAILS);
		Assert.True(popUp.gameObject.activeSelf);
		// A fresh crab is on the first of its three stages.
		Assert.Equal("1/3", popUp.evolutionStageCountText.text);
	}

	[Fact]
	public void QueenBoughtFromItsRowSpawnsCrabsThatHitTheMonsterWithoutTaps()
	{
		PastTheTutorials();
		var queen = AutoCreatureSystem.Instance.CreatureSlots[0];
		// Exactly the cost of the queen's first level, so the single press buys level 1 and
		// nothing more.
		Gold(FormulaCalculations.CalculateAutoCreatureUpgradeCost(queen, 0));
		Player.Command("click upgradeMenuButton");
		Player.Command("click uiMenuTabButtons[1]");
		Player.Command("click scrollableArea/contentContainer/listItemTemplate(Clone)/upgradeButton");
		Assert.Equal(1, (int)queen.Level);

		var spawner = MonoSingleton<CreatureSpawnManager>.Instance;
		int kills = 0;
		// Counts every monster death from here on, whoever deals the blow.
		MonsterSystem.Instance.OnMonsterDied += monster => kills++;
		bool spawned = false;
		// Waits at most 120 frames for a creature spawned from the queen's slot to appear among
		// the active creatures.
		for (int frame = 0; frame < 120 && !spawned; frame++)
		{
			Player.RunFrames(1);
			spawned = spawner.allActiveCreatures.Any(c => c.OriginCreatureSlot == queen);
		}
		Assert.True(spawned);
		// No taps are issued, so any kill in the next ten seconds comes from the spawned
		// creatures.
		Player.RunSeconds(10);
		Assert.True(kills > 0);
	}

	[Fact]
	public void AbilityActivatedFromItsButtonHitsTheMonsterThenCoolsDown()
	{
		PastTheTutorials();
		Gold(new BigNumber(1e6));
		Player.Command("click upgradeMenuButton");
		// Nine presses take the crab from 1 to 10, which opens the abilities tab's first upgrade.
		Commands(CrabUpgrade, 9);
		Player.Command("click uiMenuTabButtons[2]");
		Player.Command("click contentContainer/listItemTemplate(Clone)/upgradeButton");
		var nuke = MonoSingleton<PowerUpManager>.Instance.powerUps[0];
		Assert.Equal(1, nuke.level);
		// Every ability, not only the bought one, has a positive duration and cooldown.
		Assert.All(MonoSingleton<PowerUpManager>.Instance.powerUps, p => Assert.True(p.ActualDuration > 0 && p.ActualCooldown > 0));

		Player.Command("click upgradeMenuButton");
		BigNumber damage = new BigNumber();
		// Sums the damage the current monster takes from here on.
		MonsterSystem.Instance.ActiveMonster.OnDamaged += (monster, amount) => damage += amount;
		Player.Command("click skillButtons[0]");
		Assert.True(nuke.IsActive);
		// Three seconds outlast the ability's active time, leaving it in cooldown with its
		// countdown shown on the button.
		Player.RunSeconds(3);
		Assert.True(damage > BigNumber.ZERO);
		Assert.False(nuke.IsActive);
		Assert.True(nuke.IsInCooldown);
		Assert.NotEmpty(MonoSingleton<PowerUpManager>.Instance.skillButtons[0].timeText.text);

		// A press during the cooldown does not start the ability again.
		Player.Command("click skillButtons[0]");
		Assert.False(nuke.IsActive);
	}

	[Fact]
	public void ExtraCrabsRaiseTheCrabsDamageAndPoisonCloudHurtsTheMonsterEachSecond()
	{
		PastTheTutorials();
		var powerUps = MonoSingleton<PowerUpManager>.Instance.powerUps;
		var critical = (CriticalPowerUp)powerUps[2];
		// Both abilities get a level so their skill buttons can be pressed, and the critical one
		// gets the talent that hurts the monster over time.
		critical.Upgrade(1);
		powerUps[4].Upgrade(2);
		critical.selectedTalent = CriticalPowerUp.Talent.ConstantDamageToMonster;
		var crab = PlayerCreatureSystem.Instance.CreatureSlots[0];
		BigNumber before = crab.FinalDamage;
		Player.Command("click skillButtons[4]");
		// The ability on the fifth skill button raises the first crab's final damage.
		Assert.True(crab.FinalDamage > before);

		BigNumber damage = new BigNumber();
		MonsterSystem.Instance.ActiveMonster.OnDamaged += (monster, amount) => damage += amount;
		Player.Command("click skillButtons[2]");
		Player.RunSeconds(2);
		// Two seconds of the talent's damage must reach at least half the crabs' average damage.
		Assert.True(damage >= PlayerCreatureSystem.Instance.AverageDamage * 0.5f);
	}

	[Fact]
	public void ColossalCrabStackedAfterTheFirstCrabHasGoneIsStillSent()
	{
		PastTheTutorials();
		var nuke = (NukePowerUp)MonoSingleton<PowerUpManager>.Instance.powerUps[0];
		nuke.Upgrade(1);
		Player.Command("click skillButtons[0]");
		// Leaving the normal game stops the ability's clock, while its crab flies on and goes.
		MonoSingleton<GameManager>.Instance.PauseGame();
		Player.RunSeconds(3);
		Assert.True(nuke.IsActive);
		// The pause keeps the ability active, but its crab has already flown and is out of view.
		Assert.False(nuke.crabTransform.gameObject.activeSelf);

		// All Powers stacks every ability: the crab it adds is sent.
		MonoSingleton<PowerUpManager>.Instance.StackableActivateAllPowerUps();
		MonoSingleton<GameManager>.Instance.ResumeGame();
		Player.RunSeconds(1);
		// One second after resuming, the crab added by the stacking is out again.
		Assert.True(nuke.crabTransform.gameObject.activeSelf);
	}

	[Fact]
	public void TalentLearnedFromTheAbilitysDetailsAndResetForFiftyGemsOrRefusedWithFewer()
	{
		PastTheTutorials();
		Gold(new BigNumber(1e9));
		Player.Command("click upgradeMenuButton");
		Commands(CrabUpgrade, 9);
		Player.Command("click uiMenuTabButtons[2]");
		// Three presses put the first ability at level 3 before its details are opened from the
		// row.
		Commands("click contentContainer/listItemTemplate(Clone)/upgradeButton", 3);
		Player.Command("click contentContainer/listItemTemplate(Clone)/listItem");
		var nuke = (NukePowerUp)MonoSingleton<PowerUpManager>.Instance.powerUps[0];
		// The trailing number picks which of the matching objects to click, counting from 1; the
		// third talent item gives Guardian.
		Player.Command("click talentItemPrefab(Clone) 3");
		Player.Command("click applyTalentButton");
		Assert.Equal(NukePowerUp.Talent.Guardian, nuke.selectedTalent);

		// The reset asks to be pressed again to confirm.
		Commands("click resetTalentButton", 2);
		// With no gems the confirmed reset opens the not-enough-gems pop-up instead and keeps the
		// talent.
		Assert.True(PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.NOT_ENOUGH_GEM).gameObject.activeSelf);
		Player.Command("click NotEnoughGemPopUp(Clone)/closeButton");
		player.AddGems(60);
		player.AddDisplayedGems(60);
		Commands("click resetTalentButton", 2);
		Assert.Equal(NukePowerUp.Talent.None, nuke.selectedTalent);
		// 60 gems less the reset leave 10, so the reset costs 50.
		Assert.Equal(10, (int)player.Gems);
	}

	[Fact]
	public void BurrowCrabLaunchesOnlyWhenItsButtonIsSlidAllTheWay()
	{
		PastTheTutorials();
		player.AddBurrowCrabCount(1);
		UIManager.Instance.UpdateLaunchBurrowCrabButton();
		// A 100-pixel slide upward from the button falls short, so the crab stays.
		Player.Command("drag 920 200 920 300");
		Player.RunSeconds(1);
		Assert.Equal(1, player.BurrowCrabCount);

		int progress = player.Progress;
		// A 300-pixel slide reaches the end and launches the one crab.
		Player.Command("drag 920 200 920 500");
		Assert.Equal(0, player.BurrowCrabCount);
		Player.RunSeconds(15);
		// Fifteen seconds of the launched crab carry the progress more than ten steps on.
		Assert.True(player.Progress > progress + 10);
	}

	[Fact]
	public void PrestigeFromTheCrabListGivesRelicsAndTheHudShowsEcdysis1()
	{
		PastTheTutorials();
		Gold(new BigNumber(1e12));
		player.IncreaseProgress(99);
		Player.Command("click upgradeMenuButton");
		Player.Command("click prestigeListItem/prestigeButton");
		// With the crab still at level 1 the prestige button does not open its pop-up.
		Assert.False(PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.PRESTIGE).gameObject.activeSelf);

		// After these 99 presses raise the crab's level, the same button opens the prestige
		// pop-up.
		Commands(CrabUpgrade, 99);
		Player.Command("click prestigeListItem/prestigeButton");
		Assert.True(PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.PRESTIGE).gameObject.activeSelf);
		Player.Command("click PrestigePopUp(Clone)/prestigeButton");
		// Eight seconds cover the prestige's transition before its results are read.
		Player.RunSeconds(8);
		Assert.Equal(1, player.PrestigeCount);
		Assert.True(player.Relics > 0);
		Assert.Equal("Ecdysis 1", UIManager.Instance.prestigeText.text);
		// Prestige sets the crab back to level 1.
		Assert.Equal(1, PlayerCreatureSystem.Instance.GetCrabUpgradeLevel());
	}

	[Fact]
	public void SkillTreeNodeLearnedNextToALearnedOneAndTheTreeResetForGemsOrRefusedWithTooFew()
	{
		PastTheTutorials();
		// One prestige and four points make the skill tree usable with points to spend.
		player.IncreasePrestigeCount();
		var skills = MonoSingleton<SkillManager>.Instance;
		skills.AddSkillPoints(4);
		player.AddGems(10);
		player.AddDisplayedGems(10);
		Player.Command("click skillTreeButton");

		Player.Command("click criticalNode");
		// The critical node is not next to a learned one yet, so this upgrade is refused.
		Player.Command("click upgradeUiTransform/upgradeButton");
		Assert.False(skills.FindSkillByID(3).learned);
		// Damage and then gold open the way to critical; the three together use all four points.
		foreach (var node in new[] { "damageNode", "goldNode", "criticalNode" })
		{
			Player.Command("click " + node);
			Player.Command("click upgradeUiTransform/upgradeButton");
		}
		Assert.Equal(0, (int)skills.SkillPoints);
		Assert.True(skills.FindSkillByID(3).learned);

		Player.Command("click baseNode");
		Player.Command("click upgradeUiTransform/resetButton");
		Player.Command("click resetPopUp/yesButton");
		// Ten gems are too few for the reset, so the not-enough pop-up opens and the tree stays
		// learned.
		Assert.True(SkillTreeManager.Instance.notEnoughGemPopUp.gameObject.activeSelf);
		Assert.True(skills.FindSkillByID(3).learned);

		player.AddGems(10);
		player.AddDisplayedGems(10);
		// With 20 gems the confirmed reset goes through, spending all 20 and giving the four
		// points back.
		Player.Command("click resetPopUp/yesButton");
		Assert.Equal(0, (int)player.Gems);
		Assert.Equal(4, (int)skills.SkillPoints);
		Assert.False(skills.FindSkillByID(1).learned);
	}

	[Fact]
	public void GeneLabUpgradeOfTheSelectedItemSpendsItsPointsForALevel()
	{
		PastTheTutorials();
		var skills = MonoSingleton<SkillManager>.Instance;
		// The lab item that the click on skillLabUpgradeItems[1] selects.
		var gold = skills.upgradeSkillList[1];
		// The lab opens once 50 points have been collected.
		StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, 50);
		// Exactly one level's cost, so the first upgrade leaves no points.
		skills.AddSkillPoints(gold.CostPerLevel);
		Player.Command("click skillTreeButton");
		Player.Command("click labButton");
		Player.Command("click skillLabUpgradeItems[1]/uiItem");
		Player.Command("click skillLabUpgradeUI/upgradeButton");
		Assert.Equal(1, gold.Level);
		Assert.Equal(0, (int)skills.SkillPoints);
		// The points are spent, so the next level waits for more.
		Player.Command("click skillLabUpgradeUI/upgradeButton");
		Assert.Equal(1, gold.Level);
	}

	[Fact]
	public void GeneLabShopSkillsRefreshTheAbilitiesAndGiveAFreeTreeReset()
	{
		PastTheTutorials();
		var skills = MonoSingleton<SkillManager>.Instance;
		// 70 points, with the same total recorded as collected so the lab opens.
		skills.AddSkillPoints(70);
		StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, 70);
		var nuke = MonoSingleton<PowerUpManager>.Instance.powerUps[0];
		nuke.Upgrade(1);
		Player.Command("click skillButtons[0]");
		Player.RunSeconds(3);
		Assert.True(nuke.IsInCooldown);

		Player.Command("click skillTreeButton");
		Player.Command("click labButton");
		Player.Command("click skillLabShopItems[1]/buyButton");
		// The shop's second item ends the ability's cooldown at once.
		Assert.False(nuke.IsInCooldown);
		Player.Command("click skillLabShopItems[0]/buyButton");
		Assert.True(skills.HasFreeReset);
		// The two shop purchases together spend all 70 points.
		Assert.Equal(0, (int)skills.SkillPoints);
	}

	[Fact]
	public void ArtifactBoughtWithRelicsFromItsButtonAndNotWithTooFew()
	{
		PastTheTutorials();
		Player.Command("click upgradeMenuButton");
		Player.Command("click uiMenuTabButtons[3]");
		Player.Command("click buyArtifactButton");
		// With no relics the buy is refused.
		Assert.Equal(0, MonoSingleton<ArtifactManager>.Instance.ArtifactsCount);

		player.AddRelics(1);
		player.AddDisplayedRelics(1);
		Player.Command("click buyArtifactButton");
		Assert.Equal(1, MonoSingleton<ArtifactManager>.Instance.ArtifactsCount);
		// The first artifact costs the one relic given.
		Assert.Equal(0, (int)player.Relics);
		Assert.True(UIManager.Instance.newArtifactEffect.gameObject.activeSelf);
		Player.RunSeconds(1);
		// A tap after the effect has shown dismisses it within the next three seconds.
		Player.Command("tap 540 960");
		Player.RunSeconds(3);
		Assert.False(UIManager.Instance.newArtifactEffect.gameObject.activeSelf);
	}

	[Fact]
	public void ArtifactUpgradedForRelicsAndSoldFromItsPopUp()
	{
		PastTheTutorials();
		var artifacts = MonoSingleton<ArtifactManager>.Instance;
		// Bought in code, so it appears among the artifact items on the tab.
		Artifact artifact = artifacts.BuyArtifact(1);
		Player.Command("click upgradeMenuButton");
		Player.Command("click uiMenuTabButtons[3]");
		var items = Object.FindObjectsOfType<ArtifactItem>().Where(i => i.gameObject.activeInHierarchy).ToList();
		// FindIndex gives a 0-based place among the active items, while the click command counts
		// from 1.
		Player.Command("click artifactItemPrefab(Clone)/uiItem " + (items.FindIndex(i => i.AssignedArtifact == artifact) + 1));
		Assert.True(PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ARTIFACT_DETAILS).gameObject.activeSelf);

		Player.Command("click ArtifactPopUp(Clone)/upgradeButton");
		// With no relics the upgrade is refused and the level stays at 1.
		Assert.Equal(1, (int)artifact.Level);
		// The exact cost from level 1 to 2, so the paid upgrade leaves 0 relics.
		int cost = FormulaCalculations.CalculateUpgradeArtifactCost(1, artifact.CostFactorX, artifact.CostFactorY);
		player.AddRelics(cost);
		player.AddDisplayedRelics(cost);
		Player.Command("click ArtifactPopUp(Clone)/upgradeButton");
		Assert.Equal(2, (int)artifact.Level);
		Assert.Equal(0, (int)player.Relics);

		int refund = artifacts.CalculateSellArtifactRelicRegained(artifact);
		Player.Command("click ArtifactPopUp(Clone)/sellButton");
		Assert.Equal(0, artifacts.ArtifactsCount);
		// Selling removes the artifact and returns the amount the manager computed for it
		// beforehand.
		Assert.Equal(refund, (int)player.Relics);
	}

	[Fact]
	public void BossIsFoughtLeftAndLeftByItselfWhenItsTimerRunsOut()
	{
		PastTheTutorials();
		// At this progress the monster after this kill is a mini-boss.
		player.IncreaseProgress(8);
		var monster = MonsterSystem.Instance.ActiveMonster;
		monster.ReceiveDamage(monster.CurrentHealth);
		Player.RunSeconds(3);
		Assert.Equal(Monster.Type.MiniBoss, MonsterSystem.Instance.ActiveMonster.type);
		Assert.True(UIManager.Instance.monsterTimerText.gameObject.activeInHierarchy);

		// 35 more seconds run out the boss timer, and a normal monster returns without the player
		// leaving.
		Player.RunSeconds(35);
		Assert.Equal(Monster.Type.Normal, MonsterSystem.Instance.ActiveMonster.type);
		Player.Command("click fightBossButton");
		Assert.Equal(Monster.Type.MiniBoss, MonsterSystem.Instance.ActiveMonster.type);
		Player.Command("click leaveBossButton");
		Assert.Equal(Monster.Type.Normal, MonsterSystem.Instance.ActiveMonster.type);
		// Fighting and leaving do not change the progress.
		Assert.Equal(10, (int)player.Progress);
	}

	[Fact]
	public void BossFreezeWaveFreezesTheCrabsItReaches()
	{
		PastTheTutorials();
		// The crabs stop at random heights, and the wave's growing ring can pass over one that stands
		// close to the monster between two physics steps; a fixed seed places them the same way each run.
		UnityEngine.Random.InitState(1);
		// Three taps send crabs out for the wave to reach.
		Commands("tap 540 1300", 3);
		var monster = MonsterSystem.Instance.ActiveMonster;
		monster.attackType = Monster.AttackType.FreezeWave;
		// The attack is forced to the freeze wave and started directly.
		MonoSingleton<CoopGameManager>.Instance.StartBossAttack(monster);
		Player.RunSeconds(1);
		// Frozen crabs show as active objects of the FrozenObstacle pool.
		Assert.NotEmpty(MonoSingleton<ObjectPoolManager>.Instance.GetPool("FrozenObstacle").GetAllActiveObjects());
	}
}
