/*
 * Binds one list row to a PowerUp. AssignPowerUp subscribes to the power-up's unlock, talent and
 * data-loaded events and fills in the icon, name, description, level and buttons. Gold and
 * creature-level events from the player systems re-evaluate the upgrade button. That button is
 * enabled only when the crab level meets the unlock requirement and the displayed gold covers the
 * next level's cost. Once the talent requirement is met, the upgrade button is replaced by a
 * talent button. Init guards itself with isInit and is called from Awake and from every public
 * update, so its subscriptions happen once even when an update runs first.
 */
using DG.Tweening;
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class PowerUpUpgradeListItem : MonoBehaviour {

    public PowerUpUpgradeList parentList;

    public tk2dUIItem listItem;

    public ToggleSprite backgroundToggleSprite;
    public ToggleSprite frameToggleSprite;

    public tk2dSprite powerUpIcon;

    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh levelText;

    public UpgradeButton upgradeButton;
    public SpriteButton talentButton;

    public AlertIcon alertIcon;

    public tk2dUILayout uiLayout;

    private PowerUp ownerPowerUp;

    private bool isInit;

    private void Awake() {
        Init();
    }

    public void Init() {
        if (!isInit) {
            UIManager.Instance.powerupTabAlertIcon.AddChild(alertIcon);
            listItem.OnClickUIItem += ListItemClickHandler;
            upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
            talentButton.OnClickUIItem += TalentButtonClickHandler;
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CreatureLevelUpgradedHandler;
            PlayerSystem.Instance.OnDisplayedGoldUpdated += PlayerGoldUpdatedHandler;

            isInit = true;
        }
    }

    private void Start() {
    }

    /// <summary>
    /// Unsubscribes from the singleton and power-up events so they do not call into a row destroyed
    /// by a list reset. These removals must mirror the subscriptions made in Init and
    /// AssignPowerUp.
    /// </summary>
    private void OnDestroy() {
        PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CreatureLevelUpgradedHandler;
        PlayerSystem.Instance.OnDisplayedGoldUpdated -= PlayerGoldUpdatedHandler;

        if (ownerPowerUp != null) {
            ownerPowerUp.OnUnlocked -= OwnerPowerUpUnlockedHandler;
            ownerPowerUp.OnTalentChanged -= OwnerPowerUpTalentChangedHandler;
            ownerPowerUp.OnDataLoaded -= OwnerPowerUpDataLoadedHandler;
        }
    }

    private void OnEnable() {
    }

    private void OnDisable() {
    }

    /// <summary>
    /// Init runs first so the click and player-system handlers exist before any refresh. The
    /// display info is then set, including the locked or unlocked look, followed by the stats and
    /// buttons.
    /// </summary>
    public void AssignPowerUp(PowerUp powerUp) {
        Init();

        ownerPowerUp = powerUp;
        ownerPowerUp.OnUnlocked += OwnerPowerUpUnlockedHandler;
        ownerPowerUp.OnTalentChanged += OwnerPowerUpTalentChangedHandler;
        ownerPowerUp.OnDataLoaded += OwnerPowerUpDataLoadedHandler;

        UpdatePowerUpDisplayInfo();
        UpdatePowerUpStatInfo();
    }

    void OwnerPowerUpDataLoadedHandler() {
        if (ownerPowerUp != null) {
            UpdatePowerUpDisplayInfo();
            UpdatePowerUpStatInfo();
        }
    }

    void OwnerPowerUpTalentChangedHandler() {
        if (ownerPowerUp != null) {
            UpdateTalentButton(ownerPowerUp);
            UpdatePowerUpDisplayInfo();
        }
    }

    void OwnerPowerUpUnlockedHandler() {
        SetActive(true);
    }

    public void UpdatePowerUpStatInfo() {
        Init();

        if (ownerPowerUp != null) {
            UpdateDescriptionText(ownerPowerUp.GetFormattedShortDescription());
            UpdateLevelText(ownerPowerUp.level);
            UpdateUpgradeButton(ownerPowerUp);
            UpdateTalentButton(ownerPowerUp);
        }
    }

    public void UpdatePowerUpDisplayInfo() {
        Init();

        if (ownerPowerUp != null) {
            // An index of -1 means no talent is selected, so the power-up's own icon is shown;
            // otherwise the selected talent's icon is shown.
            if (ownerPowerUp.SelectedTalentIndex == -1) {
                UpdateSkillIcon(ownerPowerUp.IconSprite);
            } else {
                UpdateSkillIcon(ownerPowerUp.SelectedTalentData.iconSprite);
            }
            UpdateNameText(ownerPowerUp.Name);

            // A locked power-up is shown inactive, which gives it a grayscale icon and disabled
            // background and frame sprites.
            SetActive(!ownerPowerUp.IsLocked);
        }
    }

    public void UpdateNameText(string name) {
        nameText.SetText(name);
    }

    public void UpdateDescriptionText(string description) {
        descriptionText.SetText(description);
    }

    public void UpdateLevelText(int level) {
        // The format receives the level as {0}, the highlight color code as {1} and white as {2}.
        levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored"), level.ToString(), ColorSettingManager.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
    }

    public void UpdateSkillIcon(tk2dSpriteData iconSpriteData) {
        // An inactive row loads a sprite from the same collection with "_grayscale" appended to
        // the name, so "claw" becomes "claw_grayscale". Every power-up and talent icon therefore
        // needs such a variant.
        if (isActive) {
            powerUpIcon.SetSprite(iconSpriteData);
        }
        else {
            powerUpIcon.SetSprite(iconSpriteData.Collection, iconSpriteData.SpriteName + "_grayscale");
        }
    }

    public void UpdateUpgradeButton(PowerUp powerUp) {
        Init();

        if (powerUp == null) {
            return;
        }
        // The cost is for the next level, so a power-up at level 3 shows the cost of level 4.
        BigNumber upgradeCost = FormulaCalculations.CalculatePowerUpUpgradeCost(powerUp, powerUp.level + 1);
        string formattedDiff = powerUp.GetFormattedNextLevelDifference();

        upgradeButton.UpdateGoldText(upgradeCost);
        upgradeButton.UpdateButtonText2(formattedDiff);

        // Both conditions must hold for the button to be enabled. The alert icon shows only when
        // an unlock (level 0) is affordable, never for ordinary upgrades.
        if (ownerPowerUp.powerUpData.unlockLevelRequirement <= PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() && PlayerSystem.Instance.DisplayedGold >= upgradeCost) {
            upgradeButton.IsEnabled = true;
            if (powerUp.level == 0) {
                alertIcon.SetActive(true);
            }
            else {
                alertIcon.SetActive(false);
            }
        }
        else {
            upgradeButton.IsEnabled = false;
            alertIcon.SetActive(false);
        }

        // Picks one of three labels. If the level requirement is unmet, the unlock-by-level text
        // is shown with the requirement. If it is met at level 0, the unlock text is shown.
        // Otherwise, the upgrade text is shown with the next-level difference.
        if (ownerPowerUp.powerUpData.unlockLevelRequirement <= PlayerCreatureSystem.Instance.GetCrabUpgradeLevel()) {
            if (powerUp.level == 0) {
                upgradeButton.unlockText.SetText(Language.Get("ui_text_unlock"));
                upgradeButton.ShowUnlockText();
                upgradeButton.HideButtonText2();
            }
            else {
                upgradeButton.ShowUpgradeText();
                upgradeButton.ShowButtonText2();
            }
        }
        else {
            upgradeButton.unlockText.SetText(string.Format(Language.Get("ui_textformat_unlockbylevel_2lines"), ownerPowerUp.powerUpData.unlockLevelRequirement));
            upgradeButton.ShowUnlockText();
            upgradeButton.HideButtonText2();
        }
    }

    public void UpdateTalentButton(PowerUp powerUp) {
        if (powerUp == null) {
            return;
        }

        // When the talent requirement is met, the upgrade button is hidden entirely and the talent
        // button takes its place.
        if (powerUp.IsTalentRequirementMet) {
            upgradeButton.gameObject.SetActive(false);
            talentButton.gameObject.SetActive(true);
        }
        else {
            upgradeButton.gameObject.SetActive(true);
            talentButton.gameObject.SetActive(false);
        }
    }

    private void ListItemClickHandler(tk2dUIItem uiItem) {
        UIManager.Instance.ShowPowerUpDetailsPopUp(ownerPowerUp);
    }

    /// <summary>
    /// The refresh recomputes the cost and labels for the new level. The alert is cleared
    /// afterwards, so it stays off even if the refresh turned it on.
    /// </summary>
    public void UpgradeButtonClickHandler(tk2dUIItem uiItem) {
        if (ownerPowerUp != null) {
            UpgradeSystem.UpgradePowerUp(ownerPowerUp);
            UpdatePowerUpStatInfo();
            alertIcon.SetActive(false);
        }
    }

    public void PlayerGoldUpdatedHandler() {
        UpdateUpgradeButton(ownerPowerUp);
    }

    private void CreatureLevelUpgradedHandler() {
        UpdateUpgradeButton(ownerPowerUp);
    }

    private float GetLayoutHeight() {
        return uiLayout.GetBoundsHeight();
    }

    private void SetLayoutHeight(float height) {
        // Keeps the top edge fixed and moves the bottom edge, so the height grows downward.
        uiLayout.SetBoundsBottom(uiLayout.GetBoundsTop() - height);
    }

    private void TalentButtonClickHandler(tk2dUIItem obj) {
        UIManager.Instance.ShowPowerUpDetailsPopUp(ownerPowerUp);
    }


    /// <summary>
    /// Read by UpdateSkillIcon to choose between the normal and grayscale icon; rows start active.
    /// </summary>
    private bool isActive = true;

    /// <summary>
    /// Requires ownerPowerUp to be assigned, because it is dereferenced here. isActive is set
    /// before the icon update so the right variant is picked.
    /// </summary>
    public void SetActive(bool active) {
        Init();
        isActive = active;

        if (ownerPowerUp.SelectedTalentIndex == -1) {
            UpdateSkillIcon(ownerPowerUp.IconSprite);
        }
        else {
            UpdateSkillIcon(ownerPowerUp.SelectedTalentData.iconSprite);
        }

        backgroundToggleSprite.IsEnabled = active;
        frameToggleSprite.IsEnabled = active;
    }
}
