/*
 * SkillManager's save: unspent points, the free-reset flag, learned skill ids and gene-lab levels.
 */
using System.Collections.Generic;

public class SkillManagerSaveData
{
    public int Points;

    public bool FreeReset;

    public List<int> LearnedSkills;

    public List<UpgradeSkillSaveData> UpgradeSkills;
}
