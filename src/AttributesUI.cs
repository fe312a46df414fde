using System.Collections.Generic;
using UnityEngine;

public class AttributesUI : MonoBehaviour
{
	public AttributeItemUi[] items;

	private List<Stat.Type> statList;

	private Dictionary<Stat, List<MonthlySkillManager.MonthlySkill>> statMonthlySkillDict;

	private Dictionary<Stat.Type, AttributeItemUi> itemStatDict;

	public void Init()
	{
		InitStatsDictionary();
	}

	public void UpdateItems()
	{
		for (int i = 0; i < items.Length; i++)
		{
			items[i].UpdateUI();
		}
	}

	/// <summary>
	/// Groups the monthly bingo card's skills by their first stat only. A skill already listed
	/// under a stat is not added again. The dictionary is rebuilt on each call.
	/// </summary>
	private void InitStatsDictionary()
	{
		BingoCard<MonthlySkillManager.MonthlySkill> monthlyBingoCard = MonoSingleton<MonthlySkillManager>.Instance.MonthlyBingoCard;
		statMonthlySkillDict = new Dictionary<Stat, List<MonthlySkillManager.MonthlySkill>>();
		for (int i = 0; i < monthlyBingoCard.ItemCount; i++)
		{
			MonthlySkillManager.MonthlySkill item = monthlyBingoCard.GetItem(i);
			if (!statMonthlySkillDict.ContainsKey(item.SkillStats[0]))
			{
				List<MonthlySkillManager.MonthlySkill> value = new List<MonthlySkillManager.MonthlySkill>();
				value.Add(item);
				statMonthlySkillDict.Add(item.SkillStats[0], value);
				continue;
			}
			List<MonthlySkillManager.MonthlySkill> list = statMonthlySkillDict[item.SkillStats[0]];
			if (!list.Contains(item))
			{
				list.Add(item);
			}
		}
	}

	/// <summary>
	/// Returns null when no skill has this stat as its first stat.
	/// </summary>
	private List<MonthlySkillManager.MonthlySkill> GetSkillListFromStatDict(Stat statType)
	{
		if (statMonthlySkillDict.ContainsKey(statType))
		{
			return statMonthlySkillDict[statType];
		}
		return null;
	}
}
