/*
 * One idol quest inside MissionManager's save: its main mission and, while it is the active
 * quest, its sub-missions (none for the others).
 */
public class IdolQuestSaveData
{
    public MissionSaveData MainMission;

    [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public MissionSaveData[] SubMissions = new MissionSaveData[0];
}
