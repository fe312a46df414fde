/*
 * MissionManager's save of version 20, which added the co-op event mission.
 */
public class MissionManagerSaveData_v20 : MissionManagerSaveData_v19
{
    public MissionSaveData CoopEvent;
}
