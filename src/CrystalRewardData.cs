/// <summary>
/// A crystal reward: the crystals that were acquired.
/// </summary>
public class CrystalRewardData : RewardData
{
	public CrystalData[] crystalDataList;
}
