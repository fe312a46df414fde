/*
 * Extends the special slot with a spawn interval reduction and an integer damage multiplier.
 */
using UnityEngine;

[System.Serializable]
public class EvmevanCrabBaseSetting : SpecialCreatureSlotBaseSetting
{
	public float spawnIntervalReduction;
	public int damageMultiplier;
}
