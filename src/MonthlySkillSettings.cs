/*
 * Defines one monthly skill: a unique id matched against server event data, the key parts for its
 * name and description, its type, active and inactive icons, the stats it grants, an activation
 * action and an effect color. Name and DescriptionFormat wrap those key parts into "mskill_" keys
 * read from the Skills sheet.
 */
using UnityEngine;

public class MonthlySkillSettings : ScriptableObject
{
    public enum SkillType
    {
        Normal,
        Special
    }
    
    public enum SpecialAction
    {
    	None,
    	BoostHorizontal,
    	BoostVertical
    }
    
    [Tooltip("ID of the Skill. Used to identify skills from server event data. Must be unique.")]
    public int id;

    public const string LOCALIZATION_SHEET_NAME = "Skills";

    [Tooltip("Shortkey for Name in StringTable.")]
    public string nameShortKey;

    [Tooltip("Shortkey for Description in StringTable.")]
    public string descShortKey;

    [Tooltip("Type of the Skill.")]
    public SkillType type;

    [Tooltip("Icon of the Skill.")]
    public tk2dSpriteData icon;

    [Tooltip("Inactive Icon of the Skill.")]
    public tk2dSpriteData inactiveIcon;

    [Tooltip("Base Stats that the Skill will give when activated.")]
    public Stat[] stats;

    [Tooltip("Special Action that will happen when Skill is Activated.")]
    public SpecialAction onActivateAction;

    [Tooltip("Color Type For Effects")]
    public ColorType colorType;
    
    public enum ColorType
    {
        /// <summary>
        /// The values start at 1, so the default of 0 matches no named color.
        /// </summary>
        Purple = 1,
        Green,
        Red,
        Gold,
        Blue,
        Legendary
    }

    public string Name
    {
        get
        {
            // nameShortKey "fire" gives "mskill_fire_name". The description uses descShortKey with
            // the "_descformat" suffix.
            string key = $"mskill_{nameShortKey}_name";
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string DescriptionFormat
    {
        get
        {
            string key = $"mskill_{descShortKey}_descformat";
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
}
