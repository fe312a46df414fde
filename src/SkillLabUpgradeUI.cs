using System;
using UnityEngine;

public class SkillLabUpgradeUI : MonoBehaviour
{
	public tk2dBaseSprite iconSprite;

	public tk2dTextMesh nameText;

	public tk2dTextMesh levelText;

	public tk2dTextMesh descriptionText;

	public SpriteButton upgradeButton;

	public IconText upgradeCostText;

	public tk2dTextMesh upgradeBonusText;

	public event Action OnUpgradeButtonClick;

	/// <summary>
	/// Wired in Start, so the panel must have become active once before OnUpgradeButtonClick can
	/// fire.
	/// </summary>
	private void Start()
	{
		upgradeButton.OnClick += UpgradeButtonClickHandler;
	}

	private void UpgradeButtonClickHandler()
	{
		if (this.OnUpgradeButtonClick != null)
		{
			this.OnUpgradeButtonClick();
		}
	}

	public void UpdateUI(SkillManager.UpgradeSkill upgradeSkill)
	{
		iconSprite.SetSprite(upgradeSkill.settings.icon);
		nameText.SetText(upgradeSkill.settings.Name);
		// The localized format receives the level, the highlight colour code and the white colour
		// code, in that order.
		levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored", "Game"), upgradeSkill.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		// DescriptionFormat gets the current stat amount as its first argument.
		descriptionText.SetText(string.Format(upgradeSkill.settings.DescriptionFormat, upgradeSkill.SkillStat.amount));
		upgradeCostText.SetText(upgradeSkill.CostPerLevel.ToString());
		upgradeBonusText.SetText(upgradeSkill.settings.BonusPerLevel);
	}

	public void ToggleUpgradeButton(bool enabled)
	{
		upgradeButton.IsEnabled = enabled;
	}
}
