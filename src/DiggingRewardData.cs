/*
 * One digging reward entry: a reward type, an amount range and a weight. Its RewardType values
 * start at 1.
 */
using UnityEngine;

public class DiggingRewardData : ScriptableObject
{
	public enum RewardType
	{
		GoldByMonster = 1,
		Gem = 2,
		Relic = 3,
		Crystal = 4
	}

	public int id;

	public RewardType rewardType;

	public int minAmount;
	public int maxAmount;
	public int weight;
}
