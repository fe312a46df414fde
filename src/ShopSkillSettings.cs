/*
 * Defines a shop skill with an icon and an obscured cost. Its name and description are read from
 * the Skills sheet under keys starting with "shopskill_{shortKey}_".
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ShopSkillSettings : ScriptableObject
{   
	public const string LOCALIZATION_SHEET_NAME = "Skills";
	public string shortKey;
    public tk2dSpriteData icon;
	public ObscuredInt cost;

    	public string Name
    	{
		get
		{
			string key = string.Format("shopskill_{0}_{1}", shortKey, "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
    	}

    	public string Description
    	{
    		get
    		{
			string key = string.Format("shopskill_{0}_{1}", shortKey, "desc");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
    		}
    	}
    
    	public int Cost
    	{
       		get
        		{
            			// The implicit conversion hands back the plain int held by the
            			// ObscuredInt.
            			return cost;
        		}
    	}
}
