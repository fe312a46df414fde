using System;
using UnityEngine;

public class SkillShopItem : MonoBehaviour
{
	public tk2dBaseSprite iconSprite;

	public tk2dTextMesh nameText;

	public tk2dTextMesh descriptionText;

	public BuyButton buyButton;

	public SkillManager.ShopSkill CurrentShopSkill { get; private set; }

	public event Action<SkillShopItem> OnBuyButtonClick;

	private void Awake()
	{
		buyButton.OnClick += BuyButtonClickHandler;
	}

	private void BuyButtonClickHandler()
	{
		if (this.OnBuyButtonClick != null)
		{
			this.OnBuyButtonClick(this);
		}
	}

	public void SetShopSkill(SkillManager.ShopSkill shopSkill)
	{
		CurrentShopSkill = shopSkill;
		UpdateItem();
		// Removing the handler before adding it keeps one subscription on the singleton, however
		// often a skill is assigned.
		MonoSingleton<SkillManager>.Instance.OnSkillPointsUpdated -= UpdateButton;
		MonoSingleton<SkillManager>.Instance.OnSkillPointsUpdated += UpdateButton;
	}

	public void UpdateItem()
	{
		if (CurrentShopSkill != null)
		{
			iconSprite.SetSprite(CurrentShopSkill.settings.icon);
			nameText.SetText(CurrentShopSkill.settings.Name);
			descriptionText.SetText(CurrentShopSkill.settings.Description);
			buyButton.UpdateCostText(CurrentShopSkill.Cost);
			UpdateButton();
		}
	}

	public void UpdateButton()
	{
		if (CurrentShopSkill != null)
		{
			// A point total equal to the cost is enough to enable buying.
			if ((int)MonoSingleton<SkillManager>.Instance.SkillPoints >= CurrentShopSkill.Cost)
			{
				buyButton.IsEnabled = true;
			}
			else
			{
				buyButton.IsEnabled = false;
			}
		}
	}
}
