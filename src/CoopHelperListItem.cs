using UnityEngine;
using UnityEngine.UI;

public class CoopHelperListItem : MonoBehaviour {

    public Text nameText;
    public tk2dTextMesh rankText;
    public CustomCreatureUI customCreatureUI;

    public SpriteButton thankButton;
    public tk2dTextMesh thankButtonText;
    public ToggleIconSprite loveIcon;
    
    private CoopManager.CoopHelper assignedCoopHelper;
    private int thankToken;

    private void Start()
    {
        this.thankButton.OnClick += ThankButtonClickHandler;
    }

    /// <summary>
    /// The button, the icon and the label switch to the thanked state as soon as the tap is
    /// handled, before the thanks request goes out.
    /// </summary>
    private void ThankButtonClickHandler()
    {
        this.thankButton.IsEnabled = false;
        this.loveIcon.IsEnabled = false;
        this.thankButtonText.SetLanguageText("ui_popup_coopbattlewin_buttontext_thanked");
        CoopManager.Instance.SendThanks(this.assignedCoopHelper, this.thankToken, null);
    }

    /// <summary>
    /// Resets the item to the un-thanked state, so an item that is reused does not keep the thanked
    /// look from a previous helper.
    /// </summary>
    public void Init(CoopManager.CoopHelper coopHelper, int thankToken)
    {
        this.assignedCoopHelper = coopHelper;
        this.thankToken = thankToken;

        nameText.text = coopHelper.PlayerName;
        this.rankText.SetLanguageFormatText("ui_textformat_rank_colored", "Game", coopHelper.Rank, ColorSettingManager.Instance.uiStatHighlightColor, Color.white);
        this.customCreatureUI.AssembleCustomCreatureUI(coopHelper.CustomCreatureData);

        this.loveIcon.IsEnabled = true;
        this.thankButton.IsEnabled = true;
        this.thankButtonText.SetLanguageText("ui_popup_coopbattlewin_buttontext_thank");
    }
}
