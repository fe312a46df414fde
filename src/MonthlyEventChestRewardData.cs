using System;

/// <summary>
/// One entry of MonthlyEventChestRewardDataSet.
/// </summary>
[Serializable]
public class MonthlyEventChestRewardData
{
}
