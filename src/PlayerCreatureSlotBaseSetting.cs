/*
 * Player creature slot: the base slot data plus a description key, an evolution tree, a spawn
 * weight and an unlock progress requirement.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlayerCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
	public string descriptionKey;

	[UnityEngine.Serialization.FormerlySerializedAs("Evolutions")]
	public EvolutionSettings evolutions;
	public int spawnWeight;

	public int unlockProgressRequirement;
}
