/*
 * Special crab details with its skins: SetCreatureSlot must be called before ShowPopUp. A skin
 * button selects an unlocked skin, or opens the buy pop-up for a locked one; BuySkinPopUp calls
 * UpdateSkinSelectionButtons after a purchase.
 */
using UnityEngine;

public class SpecialCreatureDetailsPopUp : PopUp
{
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dBaseSprite iconSprite;

    public tk2dTextMesh damageText;
    public tk2dTextMesh critRateText;
    public tk2dTextMesh critDamageText;
    public tk2dTextMesh dodgeText;
    public tk2dTextMesh speedText;
    public tk2dTextMesh spawnIntervalText;
    public tk2dTextMesh extraInfo1Text;
    public tk2dTextMesh extraInfo2Text;

    public SkinSelectionButton[] skinSelectionButtons;

    public ToggleSprite[] premiumToggleSpriteList;

    /// <summary>
    /// Set by SetCreatureSlot; the prepare step and the click handler read it without a null check,
    /// so it must be set before either runs.
    /// </summary>
    SpecialCreatureSlot currentCreatureSlot;

    public void SetCreatureSlot(SpecialCreatureSlot slot)
    {
        currentCreatureSlot = slot;
    }

    public override bool Init()
    {
        if (base.Init())
        {
            foreach (SkinSelectionButton button in skinSelectionButtons)
            {
                // A copy made in each iteration, so each lambda reports its own button.
                SkinSelectionButton skinButton = button;
                skinButton.OnClick += () => SkinSelectionButtonClickHandler(skinButton);
            }
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        nameText.SetText(currentCreatureSlot.CreatureName);
        descriptionText.SetText(currentCreatureSlot.CreatureDescription);
        // The localized format gets the display string of FinalDamage, then the queen DPS colour
        // and white as tk2d colour codes, as arguments 0, 1 and 2.
        damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored", "Game"), NumberUtils.ToGameDisplayString(currentCreatureSlot.FinalDamage), MonoSingleton<ColorSettingManager>.Instance.uiQueenDPSToDmgColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
        string percentageFormat = "{0}%";
        // The values are printed as they are, so a chance of 25 shows "25%" and a multiplier of 2
        // shows "x2".
        critRateText.SetText(string.Format(percentageFormat, currentCreatureSlot.FinalCriticalChance));
        critDamageText.SetText(string.Format("x{0}", currentCreatureSlot.FinalCriticalDamageMultiplier));
        dodgeText.SetText(string.Format(percentageFormat, currentCreatureSlot.FinalDodgeChance));
        // Mathf.RoundToInt rounds halves to the even integer: 2.5 shows 2, 3.5 shows 4.
        speedText.SetText(Mathf.RoundToInt(currentCreatureSlot.FinalSpeed).ToString());
        // Always one decimal: 2 shows "2.0" inside the localized seconds format.
        spawnIntervalText.SetText(string.Format(Language.Get("ui_textformat_seconds", "Game"), currentCreatureSlot.FinalSpawnInterval.ToString("0.0")));
        extraInfo1Text.SetText(currentCreatureSlot.ExtraInfo1);
        extraInfo2Text.SetText(currentCreatureSlot.ExtraInfo2);

        for (int i = 0; i < premiumToggleSpriteList.Length; i++)
        {
            premiumToggleSpriteList[i].IsEnabled = currentCreatureSlot.IsPremium;
        }
        UpdateSkinSelectionButtons();
    }

    /// <summary>
    /// One button per skin of the slot; buttons past the last skin are disabled, and only locked
    /// skins show a price.
    /// </summary>
    public void UpdateSkinSelectionButtons()
    {
        // The icon is refreshed here too, since selecting a skin calls this method without
        // PrepareBeforeShowPopUp.
        iconSprite.SetSprite(currentCreatureSlot.CreatureThumbnailSprite);
        CreatureSkinData[] skins = currentCreatureSlot.BaseSetting.skinDataList;
        for (int i = 0; i < skinSelectionButtons.Length; i++)
        {
            SkinSelectionButton button = skinSelectionButtons[i];
            if (skins.HasIndex(i))
            {
                // Skins are matched by name against the slot's unlocked list.
                bool isUnlocked = currentCreatureSlot.UnlockedSkins.Contains(skins[i].name);
                button.IsEnabled = true;
                button.AssignSkinData(skins[i]);
                button.ToggleUnlocked(isUnlocked);
                button.TogglePrice(!isUnlocked);
                button.ToggleSelectedHighlight(currentCreatureSlot.SelectedSkin == skins[i].name);
            }
            else
            {
                // Buttons past the last skin also lose their highlight, which a slot with more
                // skins may have left on.
                button.IsEnabled = false;
                button.ToggleSelectedHighlight(false);
            }
        }
    }

    private void SkinSelectionButtonClickHandler(SkinSelectionButton button)
    {
        CreatureSkinData skinData = button.CurrentSkinData;
        // An unlocked skin is selected and the buttons are redrawn so the highlight moves; a
        // locked one goes to the buy pop-up instead.
        if (currentCreatureSlot.UnlockedSkins.Contains(skinData.name))
        {
            currentCreatureSlot.SelectSkin(skinData.name);
            UpdateSkinSelectionButtons();
        }
        else
        {
            ((BuySkinPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.BUY_SKIN)).SetSkin(currentCreatureSlot, skinData);
            // The buy pop-up already holds this slot and skin before it is shown.
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.BUY_SKIN);
        }
    }
}
