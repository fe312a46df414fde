using Newtonsoft.Json;

/// <summary>
/// Handles all of the runtime statistics generated during the update loop, and ensures
/// the safety of its persistence by registering a save game callback.
/// </summary>
public class StatisticsManager : MonoSingleton<StatisticsManager>, ISaveGameDataHandler
{
    /// <summary>
    /// Saved statistics are keyed by each member's integer value. Inserting or reordering members
    /// would move saved values onto other statistics, so new members go at the end.
    /// </summary>
    public enum AllTimeStatisticsType
    {
        AccumulatedGold,
        AccumulatedClicks,
        AccumulatedMonsterKills,
        AccumulatedBossKills,
        AccumulatedCriticals,
        HighestDistanceReached,
        AccumulatedPrestiges,
        AccumulatedGoldenMonstersKilled,
        AccumulatedPlayTime,
        AccumulatedRelicsCollected,
        AccumulatedFairiesActivated,
        CurrentArtifactsOwned,
        HighestAmethystEvolutions,
        HighestEmeraldEvolutions,
        HighestGarnetEvolutions,
        AccumulatedQueenSkillsLearned,
        AccumulatedGoldenRayBought,
        AccumulatedTemporalFluxBought,
        AccumulatedKillerCrabBought,
        AccumulatedTapperCrabBought,
        HighestAmethystEvolutionTier,
        HighestEmeraldEvolutionTier,
        HighestGarnetEvolutionTier,
        AccumulatedQueenDiggingRewardCollected,
        AccumulatedAdsCompleted,
        AccumulatedSkillPointsCollected,
        AccumulatedTournamentsJoined,
        HighestCoopLevelUnlocked,
        HighestCoopLevelDefeated,
        AccumulatedChestsGifted,
        AccumulatedChestsRewarded,
        AccumulatedEventChestsRewarded
    }

    /// <summary>
    /// Session statistics are never saved, so they start at 0 on every launch.
    /// </summary>
    public enum CurrentSessionStatisticsType
    {
        TimeSinceLastPrestige
    }

    private StatisticsSystem<AllTimeStatisticsType> allTimeStatistics;
    private StatisticsSystem<CurrentSessionStatisticsType> currentSessionStatistics;

    /// <summary>
    /// Initializes the enums-dictionary and adds all of the listed statistic progress.
    /// </summary>
    protected override void init()
    {
        base.init();

        allTimeStatistics = new StatisticsSystem<AllTimeStatisticsType>();
        // Every member starts as Cumulative. Only the ones changed below use other rules.
        allTimeStatistics.InitStatisticsFromEnum();

        // change progress type from default Cumulative to Highest
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestDistanceReached).ChangeProgressType(StatisticProgressType.Highest);
        // Record takes any changed value, so the artifact count can fall as well as rise.
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.CurrentArtifactsOwned).ChangeProgressType(StatisticProgressType.Record);

        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestAmethystEvolutions).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestEmeraldEvolutions).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestGarnetEvolutions).ChangeProgressType(StatisticProgressType.Highest);

        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestAmethystEvolutionTier).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestEmeraldEvolutionTier).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestGarnetEvolutionTier).ChangeProgressType(StatisticProgressType.Highest);

        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestCoopLevelUnlocked).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestCoopLevelDefeated).ChangeProgressType(StatisticProgressType.Highest);

        currentSessionStatistics = new StatisticsSystem<CurrentSessionStatisticsType>();
        // This only rises until ResetCurrentSessionStatistics sets it back to 0.
        currentSessionStatistics.AddStatisticProgress(CurrentSessionStatisticsType.TimeSinceLastPrestige, StatisticProgressType.Highest);

        // Register save game callback.
        SaveGameSystem.Instance.RegisterSaveGameData("Statistics", this);
        // The time played since the last save or load joins the total before each save.
        SaveGameSystem.Instance.OnBeforeGameSaved += () => UpdateStatistic(AllTimeStatisticsType.AccumulatedPlayTime, UnityEngine.Time.time - SaveGameSystem.Instance.LastSaveLoadTime);
    }

    #region Updating
    /// <summary>
    /// For Cumulative statistics, progress is an increment, not a total. The call returns false
    /// when a Highest or Record value is not taken.
    /// </summary>
    public bool UpdateStatistic(AllTimeStatisticsType type, double progress = 1)
    {
        return allTimeStatistics.UpdateProgress(type, progress);
    }

    public bool UpdateStatistic(CurrentSessionStatisticsType type, double progress)
    {
        return currentSessionStatistics.UpdateProgress(type, progress);
    }
    #endregion

    #region Accessing
    public double GetStatistic(AllTimeStatisticsType type)
    {
        return allTimeStatistics.GetProgress(type);
    }

    public double GetStatistic(CurrentSessionStatisticsType type)
    {
        return currentSessionStatistics.GetProgress(type);
    }

    /// <summary>
    /// The returned instance is shared, so achievements subscribed to it see every update.
    /// </summary>
    public StatisticProgress GetStatisticProgress(AllTimeStatisticsType type)
    {
        return allTimeStatistics.GetStatisticProgress(type);
    }
    #endregion

    /// <summary>
    /// Resets the statistics that are affected by a prestige.
    /// </summary>
    public void ResetCurrentSessionStatistics()
    {
        // Each reset raises OnProgressUpdated on that statistic.
        currentSessionStatistics.ResetSystem();
    }

    #region SaveGame
    /// <summary>
    /// Exports the statistics to a JSON string representation.
    /// </summary>
    /// <returns>A JSON encoded string representing all of the current registered statistics.</returns>
    public string GetSaveGameData()
    {
        var saveData = new StatisticsSaveData();
        // AllTimeData is itself a JSON string, so it ends up encoded a second time inside this
        // object.
        saveData.AllTimeData = allTimeStatistics.ExportStatistics();

        return JsonConvert.SerializeObject(saveData);
    }

    /// <summary>
    /// Assigns the save data to the current statistics.
    /// </summary>
    /// <param name="versionNumber">The version of the save data.</param>
    /// <param name="dataString">The JSON string holding the all-time statistics to assign.</param>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        // versionNumber is not used. Values are applied with SetProgress, so no OnProgressUpdated
        // is raised and subscribed achievements do not re-check here.
        var saveData = JsonConvert.DeserializeObject<StatisticsSaveData>(dataString);
        allTimeStatistics.ImportStatistics(saveData.AllTimeData);
    }
    #endregion
}
