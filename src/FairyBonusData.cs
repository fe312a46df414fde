/*
 * Describes one fairy bonus: its bonus kind, weight, timer flag, consecutive-appearance flag and
 * icon. Three properties read the info text, ad title and ad description from the Fairy sheet
 * under "fairy_{shortKey}_" keys.
 */
using UnityEngine;

public class FairyBonusData : ScriptableObject
{
	private const string LOCALIZATION_SHEET_NAME = "Fairy";
    	
	public Fairy.Bonus bonus;
	public int weight;
	
	public string shortKey;
	public string analyticsName;
	public bool hasTimer;

	public bool canAppearConsecutively;

	public tk2dSpriteData icon;

	public string InfoTextFormat
	{
		get
		{
			string key = string.Format("fairy_{0}_{1}", shortKey, "text");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string AdTitle
	{
		get
		{
			string key = string.Format("fairy_{0}_{1}", shortKey, "adtitle");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string AdDescriptionFormat
	{
		get
		{
			string key = string.Format("fairy_{0}_{1}", shortKey, "addescription");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
}
