/*
 * One idol quest inside MissionManager's save: its main mission and, while it is the active
 * quest, its sub-missions.
 */
public class IdolQuestSaveData
{
    public MissionSaveData MainMission;

    public MissionSaveData[] SubMissions;
}
