/*
 * MissionManager's save up to version 19: the ad, fairy and tournament missions.
 */
public class MissionManagerSaveData_v19
{
    public MissionSaveData WatchAd;
    public MissionSaveData FairyEvent;
    public MissionSaveData Tournament;
}
