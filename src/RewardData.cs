/// <summary>
/// What RewardManager.GiveReward granted: the reward type and the amount given.
/// </summary>
public class RewardData
{
	public RewardItemData.RewardType type;
	public int amount;
}
