/*
 * Special creature slot that adds a base spawn interval and a premium flag.
 */
using UnityEngine;

[System.Serializable]
public class SpecialCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
	public float baseSpawnInterval;
	public bool isPremium;
}
