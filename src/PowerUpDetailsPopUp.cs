/*
 * Shows an ability's details and runs its talent flow; SetPowerUp must be called before showing
 * because PrepareBeforeShowPopUp reads it. Init builds exactly three talent items once, stacked
 * downward, and subscribes to their clicks and to the reset and apply buttons. Every click path
 * ends in UpdateSelectedTalentsDisplay, which sets each item's look, the visible action button and
 * the action label from the ability's SelectedTalentIndex, its IsTalentRequirementMet and the item
 * highlighted here. Learning passes the highlighted item's index to the ability; resetting charges
 * 50 gems and re-runs the full preparation.
 */
using System;
using UnityEngine;

public class PowerUpDetailsPopUp : PopUp
{
    /// <summary>
    /// Vertical spacing between talent items; item i sits at y = -165 * i, so the third item is at
    /// -330.
    /// </summary>
    private const float TALENT_ITEM_GAP = 165;
    private const int TALENT_ITEM_COUNT = 3;

    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh cooldownText;
    public tk2dTextMesh durationText;
    public tk2dTextMesh actionBarLabel;
    public GameObject talentItemPrefab;
    public Transform talentItemContainer;
    public ConfirmBuyButton resetTalentButton;
    public ToggleSpriteButton applyTalentButton;
    PowerUp currentPowerUp;
    PowerUpDetailsPopUpTalentItem[] talentItems;
    /// <summary>
    /// Item highlighted in the pop-up but not yet learned, or the item of the learned talent;
    /// cleared on each preparation.
    /// </summary>
    PowerUpDetailsPopUpTalentItem selectedTalentItem;

    public override bool Init()
    {
        if (base.Init())
        {
            // Clears any children already in the container before building, so only the three
            // generated items remain.
            talentItemContainer.ClearChildren();
            talentItems = new PowerUpDetailsPopUpTalentItem[TALENT_ITEM_COUNT];
            for (int i = 0; i < TALENT_ITEM_COUNT; i++)
            {
                GameObject talentItemObject = GameObject.Instantiate(talentItemPrefab);
                talentItemObject.transform.SetParent(talentItemContainer);
                talentItemObject.transform.localPosition = new Vector3(0, i * -TALENT_ITEM_GAP, 0);
                PowerUpDetailsPopUpTalentItem talentItem = talentItemObject.GetComponent<PowerUpDetailsPopUpTalentItem>();
                talentItem.GetComponent<tk2dUIItem>().OnClickUIItem += TalentItemClickHandler;
                talentItems[i] = talentItem;
            }

            resetTalentButton.OnClickUIItem += ResetTalentButtonClickHandler;
            applyTalentButton.OnClickUIItem += ApplyTalentButtonClickHandler;

            return true;
        }

        return false;
    }

    void ApplyTalentButtonClickHandler(tk2dUIItem uiItem)
    {
        if (selectedTalentItem != null)
        {
            // The item's position in the array is the talent index passed to LearnTalent; an index
            // of -1, when the item is not found, skips learning.
            int selectedTalentItemIndex = Array.IndexOf(talentItems, selectedTalentItem);
            if (selectedTalentItemIndex >= 0)
            {
                // LearnTalent returns the talent name, which tags the analytics event.
                string talentName = currentPowerUp.LearnTalent(selectedTalentItemIndex);
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Abilities:TalentLearned:" + talentName);
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.TALENT_LEARNED);
                UpdateSelectedTalentsDisplay();
            }
        }
    }

    void TalentItemClickHandler(tk2dUIItem uiItem)
    {
        // Before the level requirement is met, clicks neither highlight an item nor play a sound.
        if (currentPowerUp.IsTalentRequirementMet)
        {
            selectedTalentItem = uiItem.GetComponent<PowerUpDetailsPopUpTalentItem>();
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.TALENT_SELECT);
            UpdateSelectedTalentsDisplay();
        }
    }

    void ResetTalentButtonClickHandler(tk2dUIItem obj)
    {
        // Both the displayed and the real gem count must cover the 50 cost, and both drop by 50
        // together; otherwise the not-enough-gems pop-up is shown.
        if (PlayerSystem.Instance.DisplayedGems >= 50 && PlayerSystem.Instance.Gems >= 50)
        {
            PlayerSystem.Instance.AddGems(-50);
            PlayerSystem.Instance.AddDisplayedGems(-50);
            string talentName = currentPowerUp.ResetTalent();
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Abilities:TalentReset:" + talentName);
            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", 50, "ResetTalent", talentName);
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.TALENT_RESET);
            // Re-running preparation rebuilds all text and clears the highlighted item after the
            // reset.
            PrepareBeforeShowPopUp();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(50);
        }
    }

    public void SetPowerUp(PowerUp powerUp)
    {
        currentPowerUp = powerUp;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        iconSprite.SetSprite(currentPowerUp.IconSprite);
        nameText.SetText(currentPowerUp.Name);
        descriptionText.SetText(currentPowerUp.GetFormattedShortDescription());
        levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored", "Game"), currentPowerUp.level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
        cooldownText.SetText(string.Format(Language.Get("ui_textformat_cooldown", "Game"), currentPowerUp.ActualCooldown.ToString()));
        durationText.SetText(string.Format(Language.Get("ui_textformat_duration", "Game"), currentPowerUp.ActualDuration.ToString()));
        // Cleared here, then set below to the item of the already learned talent, if there is one.
        selectedTalentItem = null;
        // Loops over the ability's talents but writes only to existing items, so talents past the
        // third are not shown.
        for (int i = 0; i < currentPowerUp.Talents.Length; i++)
        {
            if (talentItems.Length > i)
            {
                PowerUpDetailsPopUpTalentItem talentItem = talentItems[i];
                talentItem.UpdateNameText(currentPowerUp.Talents[i].Name);
                talentItem.UpdateDescriptionText(currentPowerUp.Talents[i].Description);
                talentItem.UpdateIconSprite(currentPowerUp.Talents[i].iconSprite);
                if (currentPowerUp.SelectedTalentIndex == i)
                {
                    selectedTalentItem = talentItem;
                }
            }
        }

        UpdateSelectedTalentsDisplay();
    }

    protected void UpdateSelectedTalentsDisplay()
    {
        for (int i = 0; i < currentPowerUp.Talents.Length; i++)
        {
            if (talentItems.Length > i)
            {
                PowerUpDetailsPopUpTalentItem talentItem = talentItems[i];

                // A learned talent (index not -1) lights only its own item. With no talent
                // learned, all items are dimmed before the requirement is met; after it is met,
                // all items are lit and only the highlighted one shows the selected mark.
                if (currentPowerUp.SelectedTalentIndex != -1) // if a talent is already chosen
                {
                    if (currentPowerUp.SelectedTalentIndex == i) // and this item is that chosen talent
                    {
                        talentItem.SetActive(true);
                        talentItem.SetSelected(true);
                    }
                    else // and this item is not that chosen talent
                    {
                        talentItem.SetActive(false);
                        talentItem.SetSelected(false);
                    }
                }
                else if (!currentPowerUp.IsTalentRequirementMet) // if no talent is chosen yet and requirement is not met
                {
                    talentItem.SetActive(false);
                    talentItem.SetSelected(false);
                }
                else // if no talent is chosen yet and requirement is met
                {
                    talentItem.SetActive(true);
                    if (selectedTalentItem == talentItem)
                    {
                        talentItem.SetSelected(true);
                    }
                    else
                    {
                        talentItem.SetSelected(false);
                    }
                }
            }
        }

        // With a talent learned, the reset button replaces the apply button; otherwise apply is
        // shown and enabled only when the requirement is met and an item is highlighted.
        if (currentPowerUp.SelectedTalentIndex != -1)
        {
            resetTalentButton.gameObject.SetActive(true);
            applyTalentButton.gameObject.SetActive(false);
            resetTalentButton.ButtonMode = ThreeModeSprite.Mode.Enabled;

            actionBarLabel.SetText(Language.Get("ui_text_resettalent", "Game"));
        }
        else
        {
            resetTalentButton.gameObject.SetActive(false);
            applyTalentButton.gameObject.SetActive(true);

            if (!currentPowerUp.IsTalentRequirementMet)
            {
                applyTalentButton.IsEnabled = false;
                // The label shows the required level through the localized format.
                actionBarLabel.SetText(string.Format(Language.Get("ui_popup_powerup_textformat_talentrequirement", "Game"), currentPowerUp.TalentLevelRequirement));
            }
            else
            {
                actionBarLabel.SetText(Language.Get("ui_popup_powerup_text_choosetalent", "Game"));
                if (selectedTalentItem != null)
                {
                    applyTalentButton.IsEnabled = true;
                }
                else
                {
                    applyTalentButton.IsEnabled = false;
                }
            }
        }
    }
}
