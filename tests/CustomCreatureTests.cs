/*
 * Checks the custom crab's parts through the manager singleton taken after TestGame.Fresh runs in
 * the constructor. The tests cover equipping only owned parts, saving and restoring the equipped
 * body, drawing rarities from a weighted drop set, and completing a set. Tests read state through
 * manager properties between calls, so the order of calls within each test matters.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Rarity = CustomCreaturePartSettings.Rarity;
using Slot = CustomCreaturePartSettings.Slot;

public class CustomCreatureTests
{
	readonly CustomCreatureManager manager;

	public CustomCreatureTests()
	{
		TestGame.Fresh();
		manager = MonoSingleton<CustomCreatureManager>.Instance;
	}

	[Fact]
	public void AcquiredPartEquippedOnTheCreatureRaisesItsDamageAndIsSaved()
	{
		manager.UnlockPlayerCustomCreature();
		var starterBody = manager.PlayerCustomCreatureData.bodyPartSettings;
		Assert.Equal(Rarity.Common, starterBody.rarity);
		var damage = manager.PlayerCustomCreatureDamage;

		var newBody = manager.GetCustomCreaturePartsListBySlot(Slot.Body).First(part => !part.IsUnlocked);
		// The part is not unlocked yet, so equipping it leaves the starter body on, as the next
		// assertion checks.
		manager.EquipPart(newBody);
		Assert.Same(starterBody, manager.PlayerCustomCreatureData.bodyPartSettings);
		// Acquiring the part sets HasNewBodyParts, and only after that does the same EquipPart
		// call take effect.
		manager.AcquireNewPart(newBody.PartSettings);
		Assert.True(manager.HasNewBodyParts);
		manager.EquipPart(newBody);

		Assert.Same(newBody.PartSettings, manager.PlayerCustomCreatureData.bodyPartSettings);
		Assert.True(manager.PlayerCustomCreatureDamage > damage);
		// The save is taken with the new body on. The starter body, found in the all-parts
		// dictionary by its shortKey, is then put back, so the load has to restore the new body
		// for the last assertion to pass.
		string save = manager.GetSaveGameData();
		manager.EquipPart(manager.GetAllPartsDictionary()[starterBody.shortKey]);
		manager.LoadSaveGameData(0, save);
		Assert.Same(newBody.PartSettings, manager.PlayerCustomCreatureData.bodyPartSettings);
	}

	[Fact]
	public void DropSetHandsOutEachRarityAsOftenAsItsWeightThenRefills()
	{
		// Makes exactly as many draws as the three configured weights sum to, passing the current
		// weights each time. For example, weights 6, 3 and 1 give ten draws, after which the set
		// must be empty and hold six commons and one legendary.
		var drawn = Enumerable.Range(0, manager.commonWeight + manager.rareWeight + manager.legendaryWeight)
			.Select(i => manager.GetRandomCustomCreaturePartSettings(manager.CurrentLegendaryWeight, manager.CurrentRareWeight, manager.CurrentCommonWeight).rarity).ToList();
		Assert.True(manager.IsDropSetEmpty);
		Assert.Equal(manager.commonWeight, drawn.Count(rarity => rarity == Rarity.Common));
		Assert.Equal(manager.legendaryWeight, drawn.Count(rarity => rarity == Rarity.Legendary));
		// Resetting refills the current weights to the configured ones.
		manager.ResetCustomCreaturePartWeights();
		Assert.Equal(manager.rareWeight, manager.CurrentRareWeight);
	}

	[Fact]
	public void SetCompletesWhenEveryPartIsOwnedAndGivesItsBonus()
	{
		var set = manager.setData.creatureSetList[0];
		foreach (Slot slot in Enum.GetValues(typeof(Slot)))
		{
			// No set counts as new until the part for its last slot arrives, so the count is 0 on
			// every pass and 1 only after the loop.
			Assert.Equal(0, manager.ThisChestNewSetCount);
			manager.AcquireNewPart(set.creatureData.GetPartSettingsBySlot(slot));
		}
		Assert.Equal(1, manager.ThisChestNewSetCount);
		Assert.True(manager.GetCreatureSetNoDict()[set.shortKey].isNew);
		// The rarity's integer value indexes the expected bonus text: 0 gives "1", 1 gives "3" and
		// 2 gives "10".
		Assert.Equal(new[] { "1", "3", "10" }[(int)set.creatureData.bodyPartSettings.rarity], manager.CurrentBonusSetDmg);
	}
}
