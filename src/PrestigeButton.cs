/*
 * Prestige button whose label follows its enabled state. When enabled it shows the prestige text;
 * when disabled it shows the unlock-by-level text filled with the prestige level requirement from
 * FormulaSettings.
 */
using DG.Tweening;
using UnityEngine;

public class PrestigeButton : ToggleSpriteButton {

    public tk2dTextMesh buttonText1;

    public override bool IsEnabled {
        get => base.IsEnabled;
        set {
            base.IsEnabled = value;
            if (value) {
                buttonText1.SetText(Language.Get("ui_text_prestige"));
            }
            else {
                buttonText1.SetText(string.Format(Language.Get("ui_textformat_unlockbylevel_2lines"), FormulaSettings.Instance.gameVars.prestigeLevelRequirement));
            }
        }
    }
}
