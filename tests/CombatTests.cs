/*
 * Plays through combat from the game's start: taps on the crabs until the active monster dies and
 * its gold is paid, a garnet bullet that has to lower the monster's health, and upgrading every
 * crab at once, with averages taken over the unlocked crabs only.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
	public CombatTests()
	{
		TestGame.Fresh();
	}

	[Fact]
	public void TappedCrabsHitTheActiveMonsterUntilItDiesAndItsGoldIsGiven()
	{
		TestGame.StartFromLoadingScreen();
		var player = PlayerSystem.Instance;
		var monster = MonsterSystem.Instance.ActiveMonster;
		// The expected total is worked out before any tap: the current gold plus the gold formula
		// for the monster's type at the level reached from progress.
		BigNumber gold = player.Gold + FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(player.Progress), monster.type);

		// At most 300 taps, ten frames apart, are tried, and the loop ends as soon as the
		// monster's health reaches zero.
		for (int i = 0; i < 300 && monster.CurrentHealth > BigNumber.ZERO; i++)
		{
			Player.Command("tap 540 1200");
			Player.RunFrames(10);
		}
		Assert.Equal(gold, (BigNumber)player.Gold);
	}

	[Fact]
	public void GarnetBulletOfADodgedLobsterHitsTheMonster()
	{
		TestGame.StartFromLoadingScreen();
		var monster = MonsterSystem.Instance.ActiveMonster;
		Assert.Equal(Monster.State.Alive, monster.CurrentState);
		BigNumber health = monster.CurrentHealth;

		// The bullet starts 400 units below the monster's body and travels straight up, launched
		// for the first crab slot.
		CreatureSpawnManager.Instance.LaunchGarnetSpecialBullet(monster.GetBodyPosition() + new Vector3(0f, -400f, 0f), Vector3.up, PlayerCreatureSystem.Instance.CreatureSlots[0]);
		Player.RunSeconds(2f);
		Assert.True(monster.CurrentHealth < health);
	}

	[Fact]
	public void UpgradeAllCreaturesLevelsEveryCrabAndAveragesOnlyTheUnlockedOnes()
	{
		var crabs = PlayerCreatureSystem.Instance;
		int upgraded = 0;
		crabs.OnPlayerCrabUpgraded += levels => upgraded = levels;

		// Four levels are added to each slot, so every slot ends at level 5, and the event reports
		// the four levels.
		crabs.UpgradeAllCreatures(4);
		Assert.Equal(4, upgraded);
		Assert.All(crabs.CreatureSlots, slot => Assert.Equal(5, (int)slot.Level));
		var unlocked = crabs.CreatureSlots.Where(slot => !slot.IsLocked).ToArray();
		// This range requires at least one locked crab and one unlocked crab, so the averages
		// below really leave locked crabs out.
		Assert.InRange(unlocked.Length, 1, crabs.CreatureSlots.Length - 1);
		Assert.Equal(unlocked.Sum(slot => slot.FinalCriticalDamage) / unlocked.Length, crabs.AverageCriticalDamage);
		Assert.Equal(unlocked.Aggregate(BigNumber.ZERO, (sum, slot) => sum + slot.FinalDamage) / unlocked.Length, crabs.AverageDamage);
	}
}
