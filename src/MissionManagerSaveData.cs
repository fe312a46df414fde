/*
 * MissionManager's save: the ad, fairy, co-op and tournament missions, the three idol quests and
 * which idol quest is active. ParseFrom takes over the older layouts.
 */
using System.Collections.Generic;

public class MissionManagerSaveData
{
    public MissionSaveData WatchAd;
    public MissionSaveData FairyEvent;
    public MissionSaveData CoopEvent;
    public MissionSaveData Coop2Event;
    public MissionSaveData Tournament;
    public IdolQuestManager.IdolQuests IdolQuestActivated;
    public IdolQuestSaveData GoldenRayIdolMission;
    public IdolQuestSaveData BurrowerCrabIdolMission;
    public IdolQuestSaveData EvmevanMiniCrabIdolMission;

    /// <summary>
    /// Missions a layout did not have yet start empty, so the version fixes that follow can
    /// read them.
    /// </summary>
    public void ParseFrom(MissionManagerSaveData_v19 data)
    {
        WatchAd = data.WatchAd;
        FairyEvent = data.FairyEvent;
        Tournament = data.Tournament;
        CoopEvent = new MissionSaveData();
        Coop2Event = new MissionSaveData { ClaimedRewards = new List<int>() };
    }

    public void ParseFrom(MissionManagerSaveData_v20 data)
    {
        ParseFrom((MissionManagerSaveData_v19)data);
        CoopEvent = data.CoopEvent;
    }

    public void ParseFrom(MissionManagerSaveData_v43 data)
    {
        ParseFrom((MissionManagerSaveData_v20)data);
        Coop2Event = data.Coop2Event;
    }
}
