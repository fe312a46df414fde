using UnityEngine;

/// <summary>
/// Bingo tile for one monthly skill. It shows the active icon when the skill is completed, and the
/// inactive background and icon otherwise.
/// </summary>
public class BingoItemUI : MonoBehaviour
{      
    public enum BingoState
    {
        ACTIVE,
        INACTIVE,
        /// <summary>
        /// The SwitchBingoUi in this class handles only ACTIVE and INACTIVE. Any other state leaves
        /// the tile unchanged.
        /// </summary>
        ACTIVE2
    }

    public MiniPopupButton miniPopupButton;

    [Header("Active")]
    public tk2dSprite activeIcon;

    [Header("Inactive")]
    public tk2dSprite inactiveBackground;
    public tk2dSprite inactiveIcon;

    protected BingoState uiState;

    /// <summary>
    /// Reads the assigned field directly, not GetMonthlySkill, so an override of GetMonthlySkill
    /// doesn't affect it.
    /// </summary>
    public bool IsBingoActive
    {
        get
        {
            if (assignedMonthlySkill == null)
                return false;
            
            return assignedMonthlySkill.IsCompleted;
        }
    }
    
    private MonthlySkillManager.MonthlySkill    assignedMonthlySkill;
    /// <summary>
    /// Init, InitSpriteIcon and UpdateUI read the skill through this method, so a subclass can
    /// supply it from elsewhere.
    /// </summary>
    protected virtual MonthlySkillManager.MonthlySkill    GetMonthlySkill()
    {
        return assignedMonthlySkill;
    }

    private bool _hasBingoItem = false;
    public bool HasBingoItem
    {
        get
        {
            return _hasBingoItem;
        }
        set
        {
            if (_hasBingoItem != value)
            {
                _hasBingoItem = value;
            }
        }
    }

    /// <summary>
    /// Assign a skill before calling this. With no skill it only logs and leaves the tile as it is.
    /// </summary>
    public void Init()
    {
        MonthlySkillManager.MonthlySkill monthlySkill = GetMonthlySkill();
        if (monthlySkill == null)
        {
            DebugEx.EditorLogWarning("Bingo Skill not initialize");
            return;
        }

        InitSpriteIcon();
        UpdateUI();
        miniPopupButton.Init();
        UpdatePopupText(monthlySkill);
    }

    public Transform myTransform
    {
        get
        {
            return transform;
        }
    }

    public void ToggleMiniPopupButton(bool isActive)
    {
        if (miniPopupButton != null)
        {
            // Toggles only the component; the GameObject stays visible.
            miniPopupButton.enabled = isActive;
        }
    }

    public virtual void AssignMonthlySkill(MonthlySkillManager.MonthlySkill monthlySkill)
    {
        assignedMonthlySkill = monthlySkill;
    }

    public virtual void InitSpriteIcon()
    {
        MonthlySkillManager.MonthlySkill monthlySkill = GetMonthlySkill();
        activeIcon.SetSprite(monthlySkill.Icon);
        inactiveIcon.SetSprite(monthlySkill.InactiveIcon);
    }

    public void UpdatePopupText(MonthlySkillManager.MonthlySkill monthlySkill)
    {
        miniPopupButton.popupTitle = monthlySkill.Name;
        miniPopupButton.popupDesc = monthlySkill.Description;
    }

    public virtual void SwitchBingoUi(BingoState state)
    {
        if (state == BingoState.ACTIVE)
        {
            ToggleActiveUi(true);
            ToggleInactiveUi(false);
            miniPopupButton.isBingoActive = true;
            return;
        }

        if (state == BingoState.INACTIVE)
        {
            ToggleActiveUi(false);
            ToggleInactiveUi(true);
            miniPopupButton.isBingoActive = false;
            return;
        }
    }

    /// <summary>
    /// Needs a skill. Unlike Init, it does not check for null.
    /// </summary>
    public virtual void UpdateUI()
    {
        uiState = GetMonthlySkill().IsCompleted ? BingoState.ACTIVE : BingoState.INACTIVE;
        SwitchBingoUi(uiState);
    }

    protected void ToggleActiveUi(bool isActive)
    {
        activeIcon.gameObject.SetActive(isActive);
    }

    protected void ToggleInactiveUi(bool isActive)
    {
        inactiveBackground.gameObject.SetActive(isActive);
        inactiveIcon.gameObject.SetActive(isActive);
    }
}
