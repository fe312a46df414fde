using UnityEngine;

/// <summary>
/// One entry of the monthly attribute panel. It shows a plain percent or a special description,
/// depending on the stat type.
/// </summary>
public class AttributeItemUi : MonoBehaviour
{
	/// <summary>
	/// For example, an amount of 15 shows as "+15%".
	/// </summary>
	private const string NORMAL_FORMAT = "+{0}%";

	private const string SHEET = "Stats";

	public tk2dTextMesh title;

	public tk2dTextMesh number;

	public Stat stat;

	/// <summary>
	/// Highlight color used in the special descriptions. The text switches back to white after the
	/// highlighted part.
	/// </summary>
	private Color specialAltColor = new Color(66f / 255f, 149f / 255f, 144f / 255f);

	public void UpdateUI()
	{
		UpdateItem(stat);
	}

	private bool IsNormal(Stat stat)
	{
		switch (stat.type)
		{
		default:
			return true;
		case Stat.Type.KingMountSkillCooldownReduce:
		case Stat.Type.KingMountSkillDurationIncrease:
		case Stat.Type.KingMountDamageIncrease:
		case Stat.Type.KingMountLaserCount:
		case Stat.Type.IdleAutoAdvanceProgress:
			return false;
		}
	}

	private void UpdateItem(Stat stat)
	{
		switch (stat.type)
		{
		// All king-mount types and KingMountCreature share one combined description.
		case Stat.Type.KingMountSkillCooldownReduce:
		case Stat.Type.KingMountSkillDurationIncrease:
		case Stat.Type.KingMountDamageIncrease:
		case Stat.Type.KingMountLaserCount:
		case Stat.Type.IdleAutoAdvanceProgress:
		case Stat.Type.KingMountCreature:
			UpdateSpecial(stat);
			break;
		default:
			UpdateNormal(stat);
			break;
		}
	}

	private void UpdateNormal(Stat stat)
	{
		title.SetText(stat.GetName(false));
		number.SetText(string.Format(NORMAL_FORMAT, GetStatDescription()));
	}

	private void UpdateSpecial(Stat stat)
	{
		switch (stat.type)
		{
		case Stat.Type.KingMountSkillCooldownReduce:
		case Stat.Type.KingMountSkillDurationIncrease:
		case Stat.Type.KingMountDamageIncrease:
		case Stat.Type.KingMountLaserCount:
		case Stat.Type.KingMountCreature:
			title.SetText(Language.Get("specialstat_1_name", "Stats"));
			// The localized format must use these indices: {0} average damage, {1} skill duration,
			// {2} custom creature damage, {3} cooldown, {4} highlight code, {5} white code.
			number.SetText(string.Format(Language.Get("specialstat_1_desc", "Stats"), NumberUtils.ToGameDisplayString(PlayerCreatureSystem.Instance.AverageDamage), MonoSingleton<KingMountManager>.Instance.SkillDuration, NumberUtils.ToGameDisplayString(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureDamage), MonoSingleton<KingMountManager>.Instance.SkillCooldown, specialAltColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
			break;
		case Stat.Type.IdleAutoAdvanceProgress:
			// The entry stays hidden until the player holds a positive monthly amount of this
			// stat.
			ToggleText(MonoSingleton<MonthlySkillManager>.Instance.GetDictionaryAmount(stat.type) > 0);
			title.SetText(Language.Get("specialstat_2_name", "Stats"));
			number.SetText(string.Format(Language.Get("specialstat_2_desc", "Stats"), specialAltColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
			break;
		default:
			UpdateNormal(stat);
			break;
		}
	}

	private int GetStatDescription()
	{
		return MonoSingleton<MonthlySkillManager>.Instance.GetDictionaryAmount(stat.type);
	}

	private void ToggleText(bool isActive)
	{
		title.gameObject.SetActiveWithCheck(isActive);
		number.gameObject.SetActiveWithCheck(isActive);
	}
}
