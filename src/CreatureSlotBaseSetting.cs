/*
 * Base record shared by every creature slot type: id, family, base cost as both a double and a
 * BigNumber, creature visuals, base combat stats, skins and a damage multiplier that defaults to
 * 1.0. The FormerlySerializedAs attributes let assets saved with capitalized field names still
 * load into these fields.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
 public class CreatureSlotBaseSetting
{
	[UnityEngine.Serialization.FormerlySerializedAs("Id")]
	public int id;
	
	public Creature.Family family;
	
	public double baseCost;
	public BigNumber baseCostBigNumber;
	
	[UnityEngine.Serialization.FormerlySerializedAs("CreatureData")]
	public CreatureData creatureData;

	[UnityEngine.Serialization.FormerlySerializedAs("BaseDamage")]
	public double baseDamage;
	[UnityEngine.Serialization.FormerlySerializedAs("BaseSpeed")]
	public float baseSpeed;
	
	[UnityEngine.Serialization.FormerlySerializedAs("BaseDodge")]
	public int baseDodge;
	
	[UnityEngine.Serialization.FormerlySerializedAs("BaseCriticalChance")]
	public int baseCriticalChance;
	
	[UnityEngine.Serialization.FormerlySerializedAs("BaseCriticalDamage")]
	public int baseCriticalDamage;

	public CreatureSkinData[] skinDataList;

	public float alternateDamageMultiplier = 1.0f;
}
