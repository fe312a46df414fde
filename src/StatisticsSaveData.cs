/*
 * StatisticsManager's save: the all-time statistics as exported JSON.
 */
public class StatisticsSaveData
{
    public string AllTimeData;
}
