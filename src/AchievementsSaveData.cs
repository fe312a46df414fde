/*
 * AchievementsManager's save: each achievement's level by short key, and the tournaments-joined
 * achievement's level.
 */
using System.Collections.Generic;

public class AchievementsSaveData
{
    public Dictionary<string, int> Achievements;

    public int Tournaments;
}
