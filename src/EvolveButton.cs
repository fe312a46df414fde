/*
 * A toggle button that swaps which text lines are visible when it is enabled or disabled. One text
 * shows while enabled; two lines explain the lock while disabled. The three Update methods only
 * rewrite the two disabled lines, so they are seen only while IsEnabled is false. They say whether
 * the lock is an evolve level, an unlock level or the maximum evolution.
 */
using UnityEngine;

public class EvolveButton : ToggleSpriteButton
{
    public tk2dTextMesh enabledText;
    public tk2dTextMesh disabledText1;
    public tk2dTextMesh disabledText2;

    public override bool IsEnabled
    {
        get
        {
            return base.IsEnabled;
        }
        set
        {
            // The base state is applied first, and then the texts are switched. The enabled text
            // and the disabled pair are never visible together.
            base.IsEnabled = value;
            if (value)
            {
                enabledText.gameObject.SetActive(true);
                disabledText1.gameObject.SetActive(false);
                disabledText2.gameObject.SetActive(false);
            }
            else
            {
                enabledText.gameObject.SetActive(false);
                disabledText1.gameObject.SetActive(true);
                disabledText2.gameObject.SetActive(true);
            }
        }
    }

    public void UpdateEvolveLevelText(int evolveLevel)
    {
        disabledText1.SetText(Language.Get("ui_text_evolve", "Game"));
        // The localized format receives evolveLevel as its {0} argument.
        disabledText2.SetText(string.Format(Language.Get("ui_textformat_evolvelevel", "Game"), evolveLevel));
    }

    public void UpdateUnlockLevelText(int unlockLevel)
    {
        disabledText1.SetText(Language.Get("ui_textformat_unlockbyprogress_line1", "Game"));
        disabledText2.SetText(string.Format(Language.Get("ui_textformat_unlockbyprogress_line2", "Game"), unlockLevel));
    }

    public void UpdateMaxEvolutionText()
    {
        disabledText1.SetText(Language.Get("ui_textformat_evolvemax_line1", "Game"));
        disabledText2.SetText(Language.Get("ui_textformat_evolvemax_line2", "Game"));
    }
}
