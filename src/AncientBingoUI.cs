/*
 * Init must run once, to wire the bingo button, the skill-points event and every cell's mini
 * pop-up button; OnPreparePopup then fills the card before each showing. The points label and the
 * button's enabled state follow MonthlySkillManager through UpdatePoints, which the manager calls
 * whenever points are updated, and IsEnabled gates the button on top of the points. A click asks
 * the manager to activate a skill. The chosen cell and the stat totals are redrawn only when the
 * effect finishes, so the cell changes as the effect lands.
 */
using UnityEngine;

/// <summary>
/// Bingo page of the Ancient Scarab pop-up. The bingo button spends one monthly skill point on the
/// next skill, which the new bingo item effect carries from the button to its cell; the final
/// skill takes the points once the card is full. The stat totals are shown beside the card.
/// </summary>
public class AncientBingoUI : MonoBehaviour
{
    public SpriteButton bingoButton;
    public SpriteButton backButton;
    public tk2dTextMesh pointsText;
    public BingoItemUI[] bingoItems;
    public UpgradeBingoItemUI finalItem;
    public AttributesUI attributesUI;
    public MiniPopupController miniPopupController;

    /// <summary>
    /// Stored apart from the button's state so that UpdatePoints can check it again when points
    /// arrive while the page is disabled.
    /// </summary>
    private bool isEnabled;

    public bool IsEnabled
    {
        get { return isEnabled; }
        set
        {
            isEnabled = value;
            // The button needs both the page enabled and at least one point. For example, an
            // enabled page with 0 points keeps it off.
            bingoButton.IsEnabled = value && MonthlySkillManager.Instance.SkillPoints > 0;
            backButton.IsEnabled = value;
            if (!value)
            {
                // Disabling the page also closes any open mini pop-up, so none stays over a locked
                // page.
                miniPopupController.CloseAllPopup();
            }
        }
    }

    public void Init()
    {
        bingoButton.OnClick += BingoButtonClickHandler;
        MonthlySkillManager.Instance.OnSkillPointsUpdated += UpdatePoints;
        attributesUI.Init();
        miniPopupController.Init();
        for (int i = 0; i < bingoItems.Length; i++)
        {
            // All cells and the final item share one controller, which lets CloseAllPopup close
            // every mini pop-up at once.
            bingoItems[i].miniPopupButton.Init(miniPopupController);
        }
        finalItem.miniPopupButton.Init(miniPopupController);
    }

    public void OnPreparePopup()
    {
        BingoCard<MonthlySkillManager.MonthlySkill> card = MonthlySkillManager.Instance.MonthlyBingoCard;
        for (int i = 0; i < bingoItems.Length; i++)
        {
            // Cells past the card's item count, or every cell when there is no card, are marked
            // empty and skipped. For example, 9 cells and a 6-item card leave cells 6 to 8 empty.
            bool hasItem = card != null && i < card.ItemCount;
            bingoItems[i].HasBingoItem = hasItem;
            if (hasItem)
            {
                bingoItems[i].AssignMonthlySkill(card.GetItem(i));
                bingoItems[i].Init();
            }
        }
        // The final item is initialised only when the manager has a final skill.
        if (MonthlySkillManager.Instance.FinalSkill != null)
        {
            finalItem.Init();
        }
        attributesUI.UpdateItems();
        UpdatePoints();
    }

    public void OnOverlayClick()
    {
        miniPopupController.CloseAllPopup();
    }

    public void SetMiniPopupOption(bool isEnabled)
    {
        miniPopupController.IsMiniPopupAllowed = isEnabled;
    }

    private void UpdatePoints()
    {
        pointsText.SetText(MonthlySkillManager.Instance.SkillPoints.ToString());
        bingoButton.IsEnabled = isEnabled && MonthlySkillManager.Instance.SkillPoints > 0;
    }

    private void BingoButtonClickHandler()
    {
        MonthlySkillManager.MonthlySkill skill = MonthlySkillManager.Instance.ActivateSkill();
        if (skill == null)
        {
            // A null skill means nothing was activated, so no effect plays and nothing is redrawn.
            return;
        }
        // A skill whose item index falls outside the cell array lands on the final item.
        BingoItemUI itemUi = bingoItems.HasIndex(skill.ItemIndex) ? bingoItems[skill.ItemIndex] : finalItem;
        NewBingoItemEffect effect = (NewBingoItemEffect)MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.NewBingoItem);
        // The effect flies from the bingo button's position to the target cell's position.
        effect.SetBingoItem(skill, itemUi.myTransform.position, bingoButton.transform.position);
        effect.PlayEffect(delegate
        {
            // This runs when the effect completes. Only the final item also rewrites its level
            // text.
            itemUi.UpdateUI();
            if (itemUi == finalItem)
            {
                finalItem.UpdateLevelText();
            }
            attributesUI.UpdateItems();
        }, null);
    }
}
