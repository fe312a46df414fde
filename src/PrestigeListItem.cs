/*
 * Shop list entry for prestige. Its button is enabled only while the crab upgrade level reaches
 * the prestige requirement, rechecked on every creature level-up, and a click opens the prestige
 * pop-up. The rank title is rewritten each time the object is enabled.
 */
using DG.Tweening;
using UnityEngine;

public class PrestigeListItem : MonoBehaviour {

    public tk2dUILayout parentLayout;
    public ToggleSprite backgroundToggleSprite;
    public ToggleSprite frameToggleSprite;
    public ToggleSprite thumbnailToggleSprite;

    public ToggleSpriteButton prestigeButton;

    public tk2dTextMesh nameText;

    void Start() {
        CheckPrestigeCondition();

        var thisLayout = GetComponent<tk2dUILayout>();
        // Insets this layout 10 units from the parent layout's left and right edges.
        thisLayout.SetBoundsLeft(parentLayout.GetBoundsLeft() + 10f);
        thisLayout.SetBoundsRight(parentLayout.GetBoundsRight() - 10f);

        prestigeButton.OnClickUIItem += ButtonClickHandler;
        PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CreatureLevelUpgradedHandler;
    }

    private void OnEnable() {
        // Refreshed on every enable so the rank reflects the current prestige count after a
        // prestige.
        nameText.SetText(string.Format(Language.Get("ui_textformat_prestigerank"), PlayerSystem.Instance.PrestigeCount));
    }

    private void OnDestroy() {
        PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CreatureLevelUpgradedHandler;
    }

    private void CreatureLevelUpgradedHandler() {
        CheckPrestigeCondition();
    }

    void ButtonClickHandler(tk2dUIItem uiItem) {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.PRESTIGE);
    }

    void CheckPrestigeCondition() {
        // Uses >=, so reaching the requirement exactly unlocks the button.
        if (PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() >= FormulaSettings.Instance.gameVars.prestigeLevelRequirement) {
            SetActive(true);
        }
        else {
            SetActive(false);
        }
    }

    public void SetActive(bool active) {
        prestigeButton.IsEnabled = active;
    }
}
