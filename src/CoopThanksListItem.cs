using UnityEngine;
using UnityEngine.UI;

public class CoopThanksListItem : MonoBehaviour
{
    public tk2dUILayout uiLayout;
    public tk2dBaseSprite backgroundSprite;
    public Text nameText;
    public tk2dTextMesh rankText;
    public CustomCreatureUI customCreatureUI;

    /// <summary>
    /// Fills only the name, rank and creature; unlike the helper item, it keeps no reference to the
    /// helper and has no thank state.
    /// </summary>
    public void UpdateItem(CoopManager.CoopHelper coopHelper)
    {
        this.nameText.text = coopHelper.PlayerName;
        this.rankText.SetLanguageFormatText("ui_textformat_rank_colored", "Game", coopHelper.Rank, ColorSettingManager.Instance.uiStatHighlightColor, Color.white);
        this.customCreatureUI.AssembleCustomCreatureUI(coopHelper.CustomCreatureData);
    }
}
