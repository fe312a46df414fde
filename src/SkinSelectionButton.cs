using UnityEngine;

/// <summary>
/// A disabled button hides both the thumbnail and the price. Enabling restores only the thumbnail;
/// TogglePrice controls the price.
/// </summary>
public class SkinSelectionButton : SpriteButton
{
	public tk2dBaseSprite skinThumbnailSprite;

	public GameObject selectedHighlightObject;

	public IconText priceText;

	private CreatureSkinData currentSkinData;

	public CreatureSkinData CurrentSkinData
	{
		get
		{
			return currentSkinData;
		}
	}

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			base.IsEnabled = value;
			if (value)
			{
				skinThumbnailSprite.gameObject.SetActiveWithCheck(true);
			}
			else
			{
				skinThumbnailSprite.gameObject.SetActiveWithCheck(false);
				priceText.gameObject.SetActiveWithCheck(false);
			}
		}
	}

	public void AssignSkinData(CreatureSkinData skinData)
	{
		currentSkinData = skinData;
		// ToggleUnlocked later replaces this thumbnail with the locked or unlocked sprite.
		skinThumbnailSprite.SetSprite(skinData.upgradeThumbnail);
		priceText.SetText(skinData.cost.ToString());
	}

	public void ToggleSelectedHighlight(bool isSelected)
	{
		selectedHighlightObject.SetActiveWithCheck(isSelected);
	}

	public void ToggleUnlocked(bool isUnlocked)
	{
		// Does nothing until AssignSkinData has been called.
		if (currentSkinData != null)
		{
			if (isUnlocked)
			{
				skinThumbnailSprite.SetSprite(currentSkinData.unlockedSpriteData);
			}
			else
			{
				skinThumbnailSprite.SetSprite(currentSkinData.lockedSpriteData);
			}
		}
	}

	public void TogglePrice(bool isShowPrice)
	{
		priceText.gameObject.SetActiveWithCheck(isShowPrice);
	}
}
