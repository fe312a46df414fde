/*
 * Queen details: SetCreatureSlot must be called before ShowPopUp. Each showing writes the name,
 * stats and one line per skill, dimming the skills not learned yet.
 */
using UnityEngine;

public class AutoCreatureDetailsPopUp : PopUp
{
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dBaseSprite iconSprite;

    public tk2dTextMesh familyText;
    public tk2dTextMesh levelText;

    public tk2dTextMesh damageText;
    public tk2dTextMesh spawnIntervalText;
    public tk2dTextMesh critRateText;
    public tk2dTextMesh critDamageText;
    public tk2dTextMesh dodgeText;
    public tk2dTextMesh speedText;

    public tk2dTextMesh[] skillTexts;

    /// <summary>
    /// Set by SetCreatureSlot, and read with no null check on each showing.
    /// </summary>
    AutoCreatureSlot currentCreatureSlot;

    public void SetCreatureSlot(AutoCreatureSlot slot)
    {
        currentCreatureSlot = slot;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        iconSprite.SetSprite(currentCreatureSlot.CreatureThumbnailSprite);
        nameText.SetText(currentCreatureSlot.CreatureName);
        descriptionText.SetText(currentCreatureSlot.CreatureDescription);
        familyText.SetText(currentCreatureSlot.CreatureFamilyNameColored);
        // The localized format receives the level, then the highlight colour code and white as its
        // other two arguments.
        levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored", "Game"), currentCreatureSlot.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
        damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored", "Game"), NumberUtils.ToGameDisplayString(currentCreatureSlot.FinalDPS), MonoSingleton<ColorSettingManager>.Instance.uiQueenDPSToDmgColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
        // The spawn interval is shown with one decimal; for example, 2.46 shows as "2.5".
        spawnIntervalText.SetText(string.Format(Language.Get("ui_textformat_seconds", "Game"), currentCreatureSlot.FinalSpawnInterval.ToString("0.0")));

        string percentageFormat = "{0}%";
        // Chances are written as the stored number followed by %, so 5 reads "5%". Critical damage
        // reads as a multiplier, for example "x2".
        critRateText.SetText(string.Format(percentageFormat, currentCreatureSlot.FinalCriticalChance));
        critDamageText.SetText(string.Format("x{0}", currentCreatureSlot.FinalCriticalDamageMultiplier));
        dodgeText.SetText(string.Format(percentageFormat, currentCreatureSlot.FinalDodgeChance));
        // Speed is rounded to a whole number; for example, 3.6 shows as "4".
        speedText.SetText(Mathf.RoundToInt(currentCreatureSlot.FinalSpeed).ToString());

        CreatureSkill[] skills = currentCreatureSlot.CreatureSkills;
        // Text lines beyond the creature's skills are hidden, and skills beyond the available
        // lines are not shown.
        for (int i = 0; i < skillTexts.Length; i++)
        {
            if (skills.HasIndex(i))
            {
                skillTexts[i].gameObject.SetActive(true);
                skillTexts[i].SetText(string.Format("{0}: {1}", skills[i].Name, skills[i].statBonus.GetShortDescription(true)));
                // Skills at indexes below CurrentSkillUnlock are learned and drawn fully opaque.
                // For example, with 2 unlocked, skills 0 and 1 show at full alpha and skill 2 at
                // half.
                skillTexts[i].SetAlpha(i < currentCreatureSlot.CurrentSkillUnlock ? 1f : 0.5f);
            }
            else
            {
                skillTexts[i].gameObject.SetActive(false);
            }
        }
    }
}
