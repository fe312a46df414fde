/*
 * Auto creature slot: the base slot data plus a spawn interval and a list of skills.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AutoCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
	public float spawnInterval;

	public CreatureSkill[] skills;
}
