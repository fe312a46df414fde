using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Builds one Achievement per entry of achievementDataList, plus the separate tournaments
/// achievement, each bound to the live StatisticProgress it tracks. It registers its save data
/// under "Achievements".
/// </summary>
public class AchievementsManager : MonoSingleton<AchievementsManager>, ISaveGameDataHandler
{
    public AchievementData[] achievementDataList;
    public AchievementData specialTournamentsJoinedAchievementData;

    private Achievement specialTournamentsJoinedAchievement;

    public List<Achievement> AchievementList { get; private set; }
    public Achievement TournamentsJoinedAchievement { get { return specialTournamentsJoinedAchievement; } }


    private Dictionary<string, Achievement> achievementDictionary = new Dictionary<string, Achievement>();

    protected override void init()
    {
        base.init();


        AchievementList = new List<Achievement>();

        for (int i = 0; i < achievementDataList.Length; i++)
        {
            Achievement script = new Achievement(achievementDataList[i]);
            // This needs StatisticsManager to be initialised first. Every all-time statistic
            // exists from its init, so the lookup returns a live instance shared with that
            // manager.
            StatisticProgress statisticProgress = StatisticsManager.Instance.GetStatisticProgress(achievementDataList[i].trackingStatistic);
            script.AssignStatisticProgress(statisticProgress);

            AchievementList.Add(script);

            // Dictionary.Add throws on a duplicate shortKey. That includes a list entry that
            // shares its key with the tournaments achievement added below.
            achievementDictionary.Add(achievementDataList[i].shortKey, script);
        }

        specialTournamentsJoinedAchievement = new Achievement(specialTournamentsJoinedAchievementData);
        specialTournamentsJoinedAchievement.AssignStatisticProgress(StatisticsManager.Instance.GetStatisticProgress(specialTournamentsJoinedAchievementData.trackingStatistic));

        achievementDictionary.Add(specialTournamentsJoinedAchievementData.shortKey, specialTournamentsJoinedAchievement);


        SaveGameSystem.Instance.RegisterSaveGameData("Achievements", this);
    }

    /// <summary>
    /// Only the list entries go back to level 0. The tournaments achievement keeps its level, and
    /// no OnTargetReached is raised.
    /// </summary>
    public void ResetAchievements()
    {
        for (int i = 0; i < AchievementList.Count; i++)
        {
            AchievementList[i].Reset();
        }
    }


    #region SaveGame
    public string GetSaveGameData()
    {
        AchievementsSaveData saveData = new AchievementsSaveData();

        saveData.Achievements = new Dictionary<string, int>();

        for (int i = 0; i < AchievementList.Count; i++)
        {
            // The save maps shortKey to level. The tournaments level is stored apart, in
            // Tournaments.
            saveData.Achievements.Add(AchievementList[i].ShortKey, AchievementList[i].CurrentLevel);
        }

        saveData.Tournaments = TournamentsJoinedAchievement.CurrentLevel;


        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        AchievementsSaveData saveData = JsonConvert.DeserializeObject<AchievementsSaveData>(dataString);

        for (int i = 0; i < AchievementList.Count; i++)
        {
            // A key missing from the save leaves that achievement at its current level. A saved
            // key with no matching achievement is ignored.
            if (saveData.Achievements.ContainsKey(AchievementList[i].ShortKey))
            {
                AchievementList[i].SetLevel(saveData.Achievements[AchievementList[i].ShortKey]);
            }
        }

        // SetLevel re-checks the target, so loading can raise OnTargetReached when the statistic
        // already meets the next target.
        TournamentsJoinedAchievement.SetLevel(saveData.Tournaments);
    }
    #endregion

    public enum AchievementType
    {
        AccumulatedMonsterKills,
        AccumulatedGold,
        HighestDistanceReached,
        AccumulatedRelicsCollected,
        CurrentArtifactsOwned,
        HighestAmethystEvolutions,
        HighestEmeraldEvolutions,
        HighestGarnetEvolutions,
        AccumulatedPrestiges,
        AccumulatedBossKills,
        AccumulatedClicks,
        AccumulatedFairiesActivated,
        AccumulatedQueenSkillsLearned,
        AccumulatedGoldenMonstersKilled,
        AccumulatedCriticals,
    }
}
