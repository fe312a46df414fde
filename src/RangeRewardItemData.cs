/*
 * Reward whose amount is drawn at random on each call.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RangeRewardItemData : RewardItemData
{
	public ObscuredInt minAmount;
	public ObscuredInt maxAmount;
	
	public override int GetRewardAmount()
	{
		// The int overload of Random.Range excludes its upper bound, so the +1 makes maxAmount
		// reachable: a range of 2 to 5 yields 2, 3, 4 or 5.
		return Random.Range((int)minAmount, (int)maxAmount + 1);
	}
}
