/*
 * One mission's save: its id, progress, completed rounds and the reward indices already claimed.
 */
using System.Collections.Generic;

public class MissionSaveData
{
    public string Id;

    public int Progress;

    public int Completed;

    public List<int> ClaimedRewards;
}
