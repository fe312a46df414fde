using UnityEngine;

/// <summary>
/// Upgrade skill settings. Localization keys are shaped as "upgradeskill_{shortKey}_{suffix}" on
/// the "Skills" sheet.
/// </summary>
public class UpgradeSkillSettings : ScriptableObject {

    public const string LOCALIZATION_SHEET_NAME = "Skills";

    public string shortKey;
    public tk2dSpriteData icon;
    public Stat stat;
    public int costPerLevel;

    public string Name
    {
        get{ 
            var key = string.Format ("upgradeskill_{0}_{1}", shortKey, "name");
            return Language.Get (key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string DescriptionFormat
    {
        get{ 
            var key = string.Format ("upgradeskill_{0}_{1}", shortKey, "descformat");
            return Language.Get (key, LOCALIZATION_SHEET_NAME);
        }
    }

    /// <summary>
    /// The localized text is used as a format string, and {0} is replaced with stat.amount. Braces
    /// in the text that are not valid format items make string.Format throw FormatException.
    /// </summary>
    public string BonusPerLevel
    {
        get{ 
            var key = string.Format ("upgradeskill_{0}_{1}", shortKey, "bonusformat");
            var bonusFormat = Language.Get (key, LOCALIZATION_SHEET_NAME);
            return string.Format (bonusFormat, stat.amount);
        }
    }

}
