/*
 * Fills a creature detail pop-up from the slot passed to SetCreatureSlot, which must be called
 * before ShowPopUp because PrepareBeforeShowPopUp reads it on every showing. Each showing writes
 * the name and stats, fills the row of evolution items, snaps the evolution slide-out to its
 * closed position and hides its gild badge. Init subscribes to every evolution item's click event.
 * A click on an item that holds data slides the details panel open and fills it with that stage's
 * thumbnail, name, stat bonuses and the gild level looked up from EvolutionManager.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerCreatureDetailsPopUp : PopUp
{
    /// <summary>
    /// Local Y the details slide-out tweens to when an evolution item is clicked; SLIDEOUT_CLOSE_Y
    /// is where PrepareBeforeShowPopUp snaps it back on every showing.
    /// </summary>
    private const float SLIDEOUT_OPEN_Y = -540f;
    private const float SLIDEOUT_CLOSE_Y = -300;

    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dBaseSprite iconSprite;

    public tk2dTextMesh familyText;
    public tk2dTextMesh levelText;

    public tk2dTextMesh damageText;
    public tk2dTextMesh critRateText;
    public tk2dTextMesh critDamageText;
    public tk2dTextMesh dodgeText;
    public tk2dTextMesh speedText;

    public tk2dTextMesh evolutionStageCountText;
    public tk2dTextMesh evolutionDamageBonusText;
    public tk2dBaseSprite baseEvolutionSprite;

    /// <summary>
    /// One item per evolution stage after the base form; its length also sets the denominator of
    /// the stage count text.
    /// </summary>
    public PlayerCreatureDetailsPopUpEvolutionItem[] evolutionItems;

    public tk2dSpriteData inactiveEvolutionSprite;


    public Transform evolutionDetailsTransform;
    public tk2dBaseSprite evolutionDetailsSprite;
    public tk2dTextMesh evolutionDetailsNameText;
    public tk2dTextMesh[] evolutionDetailsStatsText;
    public tk2dTextMesh evolutionDetailsGildLevelText;
    public GameObject evolutionDetailsGildObject;

    /// <summary>
    /// Set by SetCreatureSlot and null until then; PrepareBeforeShowPopUp dereferences it without a
    /// check.
    /// </summary>
    PlayerCreatureSlot currentCreatureSlot;

    public void SetCreatureSlot(PlayerCreatureSlot slot)
    {
        currentCreatureSlot = slot;
    }

    public override bool Init()
    {
        if (base.Init())
        {
            // The subscription runs once, because base.Init returns true only on its first call.
            for (int i = 0; i < evolutionItems.Length; i++)
            {
                evolutionItems[i].OnItemClicked += EvolutionItemClicked;
            }

            return true;
        }

        return false;
    }

    private void EvolutionItemClicked(EvolutionData evolutionData)
    {
        // Items that show an unknown stage hold null data, and their own handler already drops
        // those clicks; this check covers any other caller.
        if (evolutionData != null)
        {
            // A second tween is not started while one is running on the panel, so repeated clicks
            // don't stack moves; the contents below are refreshed either way.
            if (!DG.Tweening.DOTween.IsTweening(evolutionDetailsTransform))
            {
                evolutionDetailsTransform.DOLocalMoveY(SLIDEOUT_OPEN_Y, 0.3f);
            }

            evolutionDetailsSprite.SetSprite(evolutionData.creatureData.upgradeThumbnail);
            evolutionDetailsNameText.SetText(evolutionData.CreatureName);
            // Text rows past the stage's bonus count are hidden; for example, with two bonuses and
            // four rows, rows 0 and 1 are shown and rows 2 and 3 are hidden.
            for (int i = 0; i < evolutionDetailsStatsText.Length; i++)
            {
                if (evolutionData.statBonus.Length > i)
                {
                    evolutionDetailsStatsText[i].gameObject.SetActive(true);
                    evolutionDetailsStatsText[i].SetText(evolutionData.statBonus[i].GetDescription(true));
                }
                else
                {
                    evolutionDetailsStatsText[i].gameObject.SetActive(false);
                }
            }

            int glidLevel = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(evolutionData.creatureData.shortKey).gildLevel;
            // A zero gild level hides the badge rather than showing "0".
            if (glidLevel > 0)
            {
                evolutionDetailsGildObject.SetActiveWithCheck(true);
                evolutionDetailsGildLevelText.SetText(glidLevel.ToString());
            }
            else
            {
                evolutionDetailsGildObject.SetActiveWithCheck(false);
            }
        }
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();


        iconSprite.SetSprite(currentCreatureSlot.CreatureThumbnailSprite);
        nameText.SetText(currentCreatureSlot.CreatureName);
        descriptionText.SetText(currentCreatureSlot.CreatureDescription);

        familyText.SetText(currentCreatureSlot.CreatureFamilyNameColored);
        // The localized format takes the level plus two color codes, highlight then white, to
        // color part of the string.
        levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored", "Game"), currentCreatureSlot.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));

        damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored", "Game"), NumberUtils.ToGameDisplayString(currentCreatureSlot.FinalDamage), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));

        // Crit rate and dodge are shown as the raw value with a percent sign appended and no
        // scaling, so a stored 5 reads "5%".
        string percentageFormat = "{0}%";
        critRateText.SetText(string.Format(percentageFormat, currentCreatureSlot.FinalCriticalChance));
        critDamageText.SetText(string.Format("x{0}", currentCreatureSlot.FinalCriticalDamageMultiplier));
        dodgeText.SetText(string.Format(percentageFormat, currentCreatureSlot.FinalDodgeChance));
        speedText.SetText(Mathf.RoundToInt(currentCreatureSlot.FinalSpeed).ToString());

        baseEvolutionSprite.SetSprite(((PlayerCreatureSlotBaseSetting)currentCreatureSlot.BaseSetting).creatureData.upgradeThumbnail);

        EvolutionData[] evoData = currentCreatureSlot.GetSelectedEvolutionData();
        // Items past the end of the selected evolution data show the family's unknown sprite and
        // get null data, so clicks on them do nothing.
        for (int i = 0; i < evolutionItems.Length; i++)
        {
            if (evoData.HasIndex(i))
            {
                evolutionItems[i].sprite.SetSprite(evoData[i].creatureData.upgradeThumbnail);
                evolutionItems[i].SetEvolutionData(evoData[i]);

                int glidLevel = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(evoData[i].creatureData.shortKey).gildLevel;
                if (glidLevel > 0)
                {
                    evolutionItems[i].gildLevelObject.SetActiveWithCheck(true);
                    evolutionItems[i].gildLevelText.SetText(glidLevel.ToString());
                }
                else
                {
                    evolutionItems[i].gildLevelObject.SetActiveWithCheck(false);
                }
            }
            else
            {
                evolutionItems[i].sprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetUnknownCrabSprite(currentCreatureSlot.CreatureFamily));
                evolutionItems[i].SetEvolutionData(null);
                evolutionItems[i].gildLevelObject.SetActiveWithCheck(false);
            }
        }

        // Both counts include the base form: two selected evolutions with three items reads "3/4".
        evolutionStageCountText.SetText(string.Format("{0}/{1}", evoData.Length + 1, evolutionItems.Length + 1));
        evolutionDamageBonusText.SetText(string.Format(percentageFormat, currentCreatureSlot.DamageIncrease));

        // The panel is snapped shut rather than tweened, so each showing starts with it closed
        // even if it was left open.
        evolutionDetailsTransform.SetLocalPositionY(SLIDEOUT_CLOSE_Y);
        evolutionDetailsGildObject.SetActiveWithCheck(false);
    }

    /// <summary>
    /// Picks one of three localized family format keys and colors it with the family color; any
    /// other family gives an empty string.
    /// </summary>
    string GetCreatureFamilyText(Creature.Family family)
    {
        switch (family)
        {
            case Creature.Family.Krill:
                return string.Format(Language.Get("ui_textformat_family1_colored", "Game"), MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(family).ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
            case Creature.Family.Crab:
                return string.Format(Language.Get("ui_textformat_family2_colored", "Game"), MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(family).ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
            case Creature.Family.Lobster:
                return string.Format(Language.Get("ui_textformat_family3_colored", "Game"), MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(family).ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
        }

        return string.Empty;
    }
}
