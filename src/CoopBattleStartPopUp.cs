/*
 * Start-of-battle screen that writes each helper's name into its label slot and closes when the
 * trigger item is tapped.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoopBattleStartPopUp : PopUp 
{
    public tk2dUIItem triggerUiItem;
    public Text[] helperNameText;

    public override bool Init()
    {
        if (base.Init())
        {
            this.triggerUiItem.OnClick += new System.Action(this.TriggerUiItemClickHandler);
            return true;
        }
        return false;
    }

    private void TriggerUiItemClickHandler()
    {
        this.HidePopUp(true);
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        // Slot i takes helper i, and slots past the end of the helper list are blanked so names
        // from an earlier showing don't remain; for example, two helpers and four labels leave
        // labels 2 and 3 empty.
        for (int i = 0; i < this.helperNameText.Length; ++i)
        {
            if (MonoSingleton<CoopManager>.Instance.CoopHelpersList.HasIndex(i))
            {
                this.helperNameText[i].text = MonoSingleton<CoopManager>.Instance.CoopHelpersList[i].PlayerName;
            }
            else
            {
                this.helperNameText[i].text = string.Empty;
            }
        }
    }
}
