/// <summary>
/// A gold reward: goldAmount is the gold actually granted.
/// </summary>
public class GoldRewardData : RewardData
{
	public BigNumber goldAmount;
}
