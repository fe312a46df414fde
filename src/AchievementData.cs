/*
 * Holds one achievement's settings: the statistic it tracks, its targets, obscured rewards and
 * per-platform id arrays. Name and DescriptionFormat read text from the Achievements sheet.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class AchievementData : ScriptableObject
{ 
	public const string LOCALIZATION_SHEET_NAME = "Achievements";
	public string shortKey;

	public AchievementProgressType achievementProgressType;
	public StatisticsManager.AllTimeStatisticsType trackingStatistic;
	public double[] targets;
	public ObscuredInt[] obscuredRewards;
	public string[] gameCenterId;
	public string[] googlePlayId; 

	public string Name
	{
		get
		{
			// With shortKey "boss" the key is "achievement_boss_name"; DescriptionFormat uses the
			// "desc" suffix instead.
			string key = string.Format("achievement_{0}_{1}", shortKey, "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string DescriptionFormat
	{
		get
		{
			string key = string.Format("achievement_{0}_{1}", shortKey, "desc");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
}
