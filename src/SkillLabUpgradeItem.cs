using System;
using UnityEngine;

public class SkillLabUpgradeItem : MonoBehaviour
{
	public tk2dBaseSprite iconSprite;

	public tk2dUIItem uiItem;

	public GameObject selectedHighlightObject;

	public SkillManager.UpgradeSkill CurrentUpgradeSkill { get; private set; }

	/// <summary>
	/// Passes itself so one listener can serve every item in the list.
	/// </summary>
	public event Action<SkillLabUpgradeItem> OnClick;

	private void Awake()
	{
		uiItem.OnClick += UiItemClickHandler;
	}

	private void UiItemClickHandler()
	{
		if (this.OnClick != null)
		{
			this.OnClick(this);
		}
	}

	public void ToggleSelect(bool isSelected)
	{
		// Only toggles the highlight. The owner keeps track of which item is selected.
		selectedHighlightObject.SetActive(isSelected);
	}

	public void SetUpgradeSkill(SkillManager.UpgradeSkill upgradeSkill)
	{
		CurrentUpgradeSkill = upgradeSkill;
		iconSprite.SetSprite(upgradeSkill.settings.icon);
	}
}
