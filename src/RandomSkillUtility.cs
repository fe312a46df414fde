using System.Collections.Generic;
using UnityEngine;

public static class RandomSkillUtility
{
    /// <summary>
    /// Picks one skill per node from that node's possible skills and re-initializes the node only
    /// when the pick differs from its current settings.
    /// </summary>
    public static void InitRandomizedSkillList(List<MonthlyTreeNodeItem> monthlyTreeNodeList, int seed = 0)
    {
        if (seed > 0)
        {
            // A seed of zero or less leaves Unity's shared random state as it is. A positive seed
            // resets that shared generator for every later Random call in the game.
            Random.InitState(seed);
        }
        // loop through monthly tree node for skill to randomize
        for (int i = 0; i < monthlyTreeNodeList.Count; i++)
        {
            // random skill setting
            SkillSettings skillSettings = RandomEx.ChoiceN(new List<SkillSettings>(monthlyTreeNodeList[i].possibleSkillData.possibleSkillList), 1)[0];

            // re initilize skill
            if (monthlyTreeNodeList[i].Skill.settings != skillSettings)
            {
                monthlyTreeNodeList[i].Skill.Init(skillSettings);
            }
        }
    }

    /// <summary>
    /// Returns one pick per node, in node order, and leaves the nodes themselves unchanged.
    /// </summary>
    public static List<SkillSettings> RandomizedSkillList(List<MonthlyTreeNodeItem> monthlyTreeNodeList, int seed = 0)
    {
        if (seed > 0)
        {
            Random.InitState(seed);
        }

        List<SkillSettings> skillList = new List<SkillSettings>();
        
        // loop through monthly tree node for skill to randomize
        for (int i = 0; i < monthlyTreeNodeList.Count; i++)
        {
            // random skill setting
            SkillSettings skillSettings = RandomEx.ChoiceN(new List<SkillSettings>(monthlyTreeNodeList[i].possibleSkillData.possibleSkillList), 1)[0];

            // add skill to randomized skill list
            skillList.Add(skillSettings);
        }

        return skillList;
    }

    public static SkillSettings RandomizedSkill(MonthlyTreeNodeItem monthlyTreeNodeItem, int seed = 0)
    {
        if (seed > 0)
        {
            Random.InitState(seed);
        }

        // random skill setting
        SkillSettings skillSettings = RandomEx.ChoiceN(new List<SkillSettings>(monthlyTreeNodeItem.possibleSkillData.possibleSkillList), 1)[0];

        return skillSettings;
    }
}
