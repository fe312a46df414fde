/*
 * Defines a power-up: inline name and format text, an icon, a base cost and cost multiplier, an
 * unlock level and a list of talents. The localized name, short description and next-level
 * difference text come from the PowerUps sheet under "powerup_{shortKey}_" keys.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PowerUpData : ScriptableObject
{
    [System.Serializable]
    public class TalentData
    {
        public string name;
        public string shortKey;
        
        public string Name
		{
			get
			{
				string key = string.Format("powerup_{0}_{1}", shortKey, "name");
				// The nested class reads the outer LOCALIZATION_SHEET_NAME, so talents share both
				// the PowerUps sheet and the "powerup_" prefix. A talent whose shortKey matches
				// the power-up's shortKey resolves to the same name.
				return Language.Get(key, LOCALIZATION_SHEET_NAME);
			}
		}
        
        public tk2dSpriteData iconSprite;

        [TextAreaAttribute(3, 5)] 
        public string description;

        public string Description
        {
        	get
        	{
        		string key = string.Format("powerup_{0}_{1}", shortKey, "desc");
				return Language.Get(key, LOCALIZATION_SHEET_NAME);
        	}
        }
        
        public int id;
    }

    public const string LOCALIZATION_SHEET_NAME = "PowerUps";
    /// <summary>
    /// Data saved under the old field name "name" still loads into powerUpName.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("name")]
    public string powerUpName;

    public string shortKey;
    public tk2dSpriteData iconSprite;

    [TextAreaAttribute(3, 5)] 
    public string descriptionFormat;

    [TextAreaAttribute(1, 3)] 
    public string nextLevelDifferenceFormat;

    public double baseCost;
    public double costMultiplier;

    public int unlockLevelRequirement;


    public TalentData[] talents;    
    
    public string Name
    {
        get
        {
            string key = string.Format("powerup_{0}_{1}", shortKey, "name");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
    
    public string ShortDescriptionFormat
    {
        get
        {
            string key = string.Format("powerup_{0}_{1}", shortKey, "shortdesc");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
    
    public string NextLevelDifferenceFormat
    {
        get
        {
            string key = string.Format("powerup_{0}_{1}", shortKey, "nextleveldiff");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
}
