/*
 * Reward that also carries an array of alternative rewards to choose from.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SelectableRewardItemData : RewardItemData
{
	public RewardItemData[] rewardChoices;
}
