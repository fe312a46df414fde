using DG.Tweening;
using UnityEngine;

public class UpgradeBingoItemUI : BingoItemUI
{
	public tk2dTextMesh levelText;

	public tk2dSpriteData alternateActiveIcon;

	public ParticleSystem appearEffect;

	protected override MonthlySkillManager.MonthlySkill GetMonthlySkill()
	{
		return GetMonthlyUpgradeSkill();
	}

	private MonthlySkillManager.MonthlyUpgradeSkill GetMonthlyUpgradeSkill()
	{
		// The grid shows the final monthly upgrade skill from the manager.
		return MonoSingleton<MonthlySkillManager>.Instance.FinalSkill;
	}

	public void UpdateLevelText()
	{
		// Stops a punch still running on the level text before starting a new one.
		levelText.transform.DOKill(true);
		activeIcon.transform.DOKill(true);
		// The level number is hidden while the level is 0 or less.
		levelText.gameObject.SetActiveWithCheck(GetMonthlyUpgradeSkill().UpgradeLevel > 0);
		levelText.transform.DOPunchScale(new Vector2(0.1f, 0.5f), 0.2f);
		activeIcon.transform.DOPunchScale(new Vector2(0.2f, 0.2f), 0.15f);
		levelText.SetText(GetMonthlyUpgradeSkill().UpgradeLevel.ToString(), true);
	}

	public override void UpdateUI()
	{
		// A level of 0 or less is INACTIVE, 1 is ACTIVE, and 2 or more is ACTIVE2 with the
		// alternate icon.
		if (GetMonthlyUpgradeSkill().UpgradeLevel < 2)
		{
			uiState = ((GetMonthlyUpgradeSkill().UpgradeLevel <= 0) ? BingoState.INACTIVE : BingoState.ACTIVE);
		}
		else
		{
			uiState = BingoState.ACTIVE2;
		}
		SwitchBingoUi(uiState);
		UpdateLevelText();
	}

	public override void SwitchBingoUi(BingoState state)
	{
		if (state == BingoState.ACTIVE)
		{
			// Compares sprite indices so the icon is re-set only when it actually changes.
			if (activeIcon.GetCurrentSpriteData().Index != GetMonthlySkill().Icon.Index)
			{
				activeIcon.SetSprite(GetMonthlySkill().Icon);
			}
			ToggleActiveUi(true);
			ToggleInactiveUi(false);
			miniPopupButton.isBingoActive = true;
		}
		else if (state == BingoState.INACTIVE)
		{
			ToggleActiveUi(false);
			ToggleInactiveUi(true);
			miniPopupButton.isBingoActive = false;
		}
		else if (state == BingoState.ACTIVE2)
		{
			if (activeIcon.GetCurrentSpriteData().Index != alternateActiveIcon.Index)
			{
				activeIcon.SetSprite(alternateActiveIcon);
			}
			ToggleActiveUi(true);
			ToggleInactiveUi(false);
			miniPopupButton.isBingoActive = true;
		}
	}
}
