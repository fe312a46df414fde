/*
 * MissionManager's save up to version 43, which added the second co-op event mission; the idol
 * quests came later.
 */
public class MissionManagerSaveData_v43 : MissionManagerSaveData_v20
{
    public MissionSaveData Coop2Event;
}
