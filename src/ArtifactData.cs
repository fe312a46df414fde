/*
 * Defines one artifact: id, level cap, two cost factors and an icon, plus three arrays giving
 * bonus stat types, base amounts and per-level amounts. Its localized name and description come
 * from the Artifacts sheet.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ArtifactData : ScriptableObject
{ 
	public const string LOCALIZATION_SHEET_NAME = "Artifacts";
	public int id;
	public string shortKey;
	public string analyticsName;
	public int maxLevel;
	public float costFactorX;
	public float costFactorY;
	public tk2dSpriteData icon;

	public Stat.Type[] bonusStatType;
	public int[] bonusStatAmountBase;
	public int[] bonusStatAmountPerLevel;

	public string Name
	{
		get
		{
			string key = string.Format("artifact_{0}_{1}", shortKey, "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string Description
	{
		get
		{
			string key = string.Format("artifact_{0}_{1}", shortKey, "desc");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
}
