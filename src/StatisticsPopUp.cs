using System;
using UnityEngine;
using UnityEngine.Serialization;


/// <summary>
/// Lists lifetime statistics; every value is read fresh each time the pop-up is about to show, so
/// nothing here is cached between openings.
/// </summary>
public class StatisticsPopUp : PopUp
{
	/// <summary>
	/// Keeps the reference assigned in existing scenes and prefabs under the old field name;
	/// removing the attribute would leave this field empty there.
	/// </summary>
	[FormerlySerializedAs("totalQueenSkillsText")]
	public tk2dTextMesh totalQueenLevelsText;

	public tk2dTextMesh allDamageIncreaseText;

	public tk2dTextMesh allAmethystDamageIncreaseText;

	public tk2dTextMesh allEmeraldDamageIncreaseText;

	public tk2dTextMesh allGarnetDamageIncreaseText;

	public tk2dTextMesh timeSinceLastEcdysisText;

	public tk2dTextMesh goldDropMultiplierText;

	public tk2dTextMesh totalGoldText;

	public tk2dTextMesh totalClicksText;

	public tk2dTextMesh totalMonsterKillsText;

	public tk2dTextMesh totalBossKillsText;

	public tk2dTextMesh totalCriticalsText;

	public tk2dTextMesh furthestDistanceText;

	public tk2dTextMesh totalEcdysisText;

	public tk2dTextMesh amethystEvolutionsCollectedText;

	public tk2dTextMesh emeraldEvolutionsCollectedText;

	public tk2dTextMesh garnetEvolutionsCollectedText;

	public tk2dTextMesh goldenMonstersKilledText;

	public tk2dTextMesh playTimeText;

	public tk2dTextMesh dnaText;

	public tk2dTextMesh firefliesText;

	public SpriteButton facebookShareButton;

	public override bool Init()
	{
		if (base.Init())
		{
			// The share button is wired only after base initialisation succeeds; if Init returns
			// false it stays unhooked.
			facebookShareButton.OnClick += FacebookShareClickHandler;
			return true;
		}
		return false;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// The percent values are shown as stored, with no scaling here: 25 becomes "25%", and 0.25
		// would become "0.25%".
		string percentFormat = "{0}%";
		totalQueenLevelsText.SetText(AutoCreatureSystem.Instance.GetTotalLevels().ToString());
		allDamageIncreaseText.SetText(percentFormat.FormatWith(MonoSingleton<GlobalStatSystem>.Instance.AllCreatureDamageIncrease));
		allAmethystDamageIncreaseText.SetText(percentFormat.FormatWith(MonoSingleton<GlobalStatSystem>.Instance.AllKrillDamageIncrease));
		allEmeraldDamageIncreaseText.SetText(percentFormat.FormatWith(MonoSingleton<GlobalStatSystem>.Instance.AllCrabDamageIncrease));
		allGarnetDamageIncreaseText.SetText(percentFormat.FormatWith(MonoSingleton<GlobalStatSystem>.Instance.AllLobsterDamageIncrease));
		// Before the first prestige there is no last prestige to measure from, so a dash is shown
		// instead.
		if (PlayerSystem.Instance.PrestigeCount < 1)
		{
			timeSinceLastEcdysisText.SetText("-");
		}
		else
		{
			// Elapsed time is measured against server UTC rather than the device clock, then
			// converted to float seconds for formatting.
			timeSinceLastEcdysisText.SetText(DateTimeEx.SecondsToHourMinutesString(Convert.ToSingle((MonoSingleton<TimeManager>.Instance.ServerUtcTime - PlayerSystem.Instance.LastPrestigeDate).TotalSeconds)));
		}
		goldDropMultiplierText.SetText(percentFormat.FormatWith(MonoSingleton<GlobalStatSystem>.Instance.GoldDropped));
		totalGoldText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGold).ToGameDisplayString());
		totalClicksText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks).ToGameDisplayString());
		totalMonsterKillsText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills).ToGameDisplayString());
		totalBossKillsText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills).ToGameDisplayString());
		totalCriticalsText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals).ToGameDisplayString());
		furthestDistanceText.SetText("{0}m".FormatWith(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached).ToString("N0")));
		totalEcdysisText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPrestiges).ToString("N0"));
		// Slot indices 0, 1 and 2 feed the amethyst, emerald and garnet rows, each shown as
		// collected over total.
		amethystEvolutionsCollectedText.SetText("{0}/{1}".FormatWith(MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(0), MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(0)));
		emeraldEvolutionsCollectedText.SetText("{0}/{1}".FormatWith(MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(1), MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(1)));
		garnetEvolutionsCollectedText.SetText("{0}/{1}".FormatWith(MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(2), MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(2)));
		goldenMonstersKilledText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenMonstersKilled).ToGameDisplayString());
		// Session time since the last save or load is added to the stored total so time already
		// saved is not counted twice. Example: stored 3600 s, load at Time.time 100, now 400 gives
		// 3900 s.
		playTimeText.SetText(DateTimeEx.SecondsToHourMinutesString(Time.time - SaveGameSystem.Instance.LastSaveLoadTime + Convert.ToSingle(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPlayTime))));
		dnaText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedRelicsCollected).ToGameDisplayString());
		firefliesText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedFairiesActivated).ToGameDisplayString());
	}

	private void FacebookShareClickHandler()
	{
		MonoSingleton<GameManager>.Instance.ShareFacebookStats();
	}
}
